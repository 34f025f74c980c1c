/*
 * Training level definition that carries traveling platform setups read from XML; its level type
 * is fixed in code.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.LevelXml
{
    public class SurfTheGapLevel : Level
    {
        public List<TravelingPlatformSetup> TravelingPlatforms { get; set; }

        [XmlIgnore]
        public override LevelType LevelType
        {
            get { return LevelType.Training; }
        }
    }
}
