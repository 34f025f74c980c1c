/*
 * Declares an internal class with no members or behaviour.
 */
using CubeJumper.Scripts.Cube;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.Level.NeverEndingVortex
{
    class BackgroundWallBehavior
    {
    }
}
