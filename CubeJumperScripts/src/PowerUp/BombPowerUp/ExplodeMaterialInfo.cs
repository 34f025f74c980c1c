/*
 * Inspector entry giving how many explosion pieces to make with one material.
 */
using System;
using UnityEngine;

namespace CubeJumper.Scripts.PowerUp.BombPowerUp
{
    [Serializable]
    public class ExplodeMaterialInfo
    {
        public Material material;
        public int count;
    }
}
