/*
 * Breaks a barrier apart. At start, each piece becomes a rigidbody driven by gravity, gets a
 * random unit velocity and shows its renderer. When the behaviour completes, the barrier object is
 * destroyed.
 */
using System.Collections.Generic;
using CubeJumper.Scripts.Cube;
using DormeNix.Common.Behaviours;
using UnityEngine;

namespace CubeJumper.Scripts.Cube.Behaviours
{
    public class BarrierExplodeBehaviour : TimedBehaviour<CubeBarrierMainController>
    {
        public List<Rigidbody> BarrierPieces;
        public List<MeshRenderer> Renderers;

        protected override void OnComplete()
        {
            Destroy(gameObject);
        }

        protected override void OnStartBehaviour()
        {
            for (var index = 0; index < BarrierPieces.Count; index++)
            {
                if (BarrierPieces[index] == null) continue;
                var explodeVector = Random.onUnitSphere;
                BarrierPieces[index].isKinematic = false;
                BarrierPieces[index].useGravity = true;
                // VelocityChange ignores mass, so each piece instantly gains a speed of 1.
                BarrierPieces[index].AddForce(explodeVector, ForceMode.VelocityChange);
                // Renderers is indexed in step with BarrierPieces, so it needs at least as many
                // entries.
                Renderers[index].enabled = true;
            }
        }

        protected override void TimedUpdate(float pct)
        {
        }
    }
}
