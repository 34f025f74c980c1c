/*
 * A Standard level listing rotation platforms, which may be springboard or traveling setups.
 * XmlSerializer does not write the get-only LevelType property.
 */
using System;
using System.Collections.Generic;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.LevelXml
{
    [Serializable]
    public class StaircaseLevel : Level
    {
        public StaircaseLevel()
        {
            RotationPlatforms = new List<RotationPlatformSetup>();
        }
        
        public override LevelType LevelType { get { return LevelType.Standard; } }
        public List<RotationPlatformSetup> RotationPlatforms { get; set; }
    }
}
