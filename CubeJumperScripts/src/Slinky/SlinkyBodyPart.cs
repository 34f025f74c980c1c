/*
 * Holds the per-part movement state for the slinky behaviours: type, transform, a four-point curve
 * allocated at construction, start offset, start rotation, rotation axis and source offset.
 */
using CubeJumper.Scripts.Constants;
using UnityEngine;

namespace CubeJumper.Scripts.Slinky
{
    class SlinkyBodyPart
    {
        internal SlinkyPartType Type;
        internal Transform Transform;
        internal Vector3[] Curve;
        internal float StartingTimeOffset;
        internal Quaternion StartRotation;
        internal Vector3 RotationAxis;
        internal Vector3 SourceCubeOffset;

        internal SlinkyBodyPart()
        {
            Curve = new Vector3[4];
        }
    }
}
