/*
 * Standard level definition holding traveling platform setups. The list is created empty, so the
 * foreach in UpsidedownPyramidController finds no entries, rather than a null list, when the XML
 * has none.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.LevelXml
{
    [Serializable]
    public class UpsideDownPyramidLevel : Level
    {
        public UpsideDownPyramidLevel()
        {
            TravelingPlatforms = new List<TravelingPlatformSetup>();
        }

        [XmlIgnore]
        public override LevelType LevelType
        {
            get { return LevelType.Standard; }
        }
        
        public List<TravelingPlatformSetup> TravelingPlatforms { get; set; }
    }
}
