/*
 * One leg of a traveling platform route, from a source destination to a target destination, plus
 * two handle vectors.
 */
using UnityEngine;

namespace CubeJumper.Scripts.LevelXml
{
    public class TravelingPlatformPath
    {
        public TravelingPlatformDestination Source { get; set; }
        public TravelingPlatformDestination Target { get; set; }
        public Vector3 HandleOne { get; set; }
        public Vector3 HandleTwo { get; set; }
    }
}
