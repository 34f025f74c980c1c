/*
 * One stop of a traveling platform, holding its position and its cube targets; the target list
 * starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CubeJumper.Scripts.LevelXml
{
    public class TravelingPlatformDestination
    {
        public TravelingPlatformDestination()
        {
            Targets = new List<PlatformCubeTarget>();
        }

        public Vector3 Position { get; set; }
        public List<PlatformCubeTarget> Targets { get; set; }
    }
}
