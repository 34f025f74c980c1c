/*
 * A traveling platform given as a list of path legs, which the constructor creates empty.
 */
using System;
using System.Collections.Generic;

namespace CubeJumper.Scripts.LevelXml
{
    [Serializable]
    public class TravelingPlatformSetup : RotationPlatformSetup
    {
        public TravelingPlatformSetup()
        {
            Paths = new List<TravelingPlatformPath>();
        }
        
        public List<TravelingPlatformPath> Paths { get; set; }
    }
}
