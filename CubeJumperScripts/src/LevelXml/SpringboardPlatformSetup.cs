/*
 * A springboard entry in a rotation platform list. It holds the springboard's position and its
 * cube targets, and the target list starts empty.
 */
using System;
using System.Collections.Generic;
using CubeJumper.Scripts.Cube;
using UnityEngine;

namespace CubeJumper.Scripts.LevelXml
{
    [Serializable]
    public class SpringboardPlatformSetup : RotationPlatformSetup
    {
        public SpringboardPlatformSetup()
        {
            Targets = new List<PlatformCubeTarget>();
        }

        public Vector3 Position { get; set; }
        public List<PlatformCubeTarget> Targets { get; set; }
    }
}
