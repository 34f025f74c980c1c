/*
 * Plays the rascal's death as a timed state behaviour. On start it shakes the camera and spawns
 * the destructible rascal prefab from Resources at the rascal's position. It flings every
 * rigidbody piece of that prefab with a random velocity and removes each piece later.
 * CreateStateFunctions gives the base class three states. The first is a 0.25 second squish, the
 * second an instant step that removes the skinned mesh renderer and plays the second audio source,
 * and the third does nothing. OnComplete hands back to the main controller, which destroys the
 * rascal.
 */
using DormeNix.Common.Behaviours;
using DormeNix.Common.CameraManager;
using DormeNix.Common.GameManager;
using UnityEngine;
using CubeJumper.Scripts.Blackhole;
using System;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Rascal
{
    internal class ExplodeBehaviour : StateTimedBehaviour<RascalMainController>
    {
        private ParticleSystem particleExplosion;
        private SkinnedMeshRenderer meshRenderer;
        private const float modifiedScale = 0.8f;
        private Rigidbody[] pieces;
        private DestructableItem rascalParts;

        protected override void Awake()
        {
            base.Awake();
            meshRenderer = transform.Find(RascalToken.MeshName).gameObject.GetComponent<SkinnedMeshRenderer>();
        }

        /// <summary>
        /// The vertical part of a random direction is cut to 15% before renormalising, so most
        /// pieces fly out sideways, at 0 to 20 units per second. A direction of (0, 1, 0) becomes
        /// (0, 0.15, 0) and normalises back to straight up.
        /// </summary>
        private Vector3 RandomForce()
        {
            var force = UnityEngine.Random.Range(0f, 20f);
            var newVector = UnityEngine.Random.onUnitSphere;
            newVector.y *= .15f;
            newVector = newVector.normalized;
            newVector *= force;
            return newVector;
        }

        protected override void OnStartBehaviour()
        {
            CameraController<CubeJumperCameraController>.Instance.ShakeCamera(1f, 1f);
            var go = Instantiate(Resources.Load(RascalToken.DestructableRascalName) as GameObject);
            go.transform.position = transform.position;
            pieces = go.GetComponentsInChildren<Rigidbody>();

            rascalParts = go.GetComponent<DestructableItem>();
            // The spawned copy is scaled to 0.75, a little below modifiedScale.
            rascalParts.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
            for (int i = 0; i < rascalParts.RigidBodies.Length; i++)
            {
                var rascalPart = rascalParts.RigidBodies[i];
                rascalPart.useGravity = true;
                rascalPart.isKinematic = false;
                rascalPart.AddForce(RandomForce(), ForceMode.VelocityChange);
                // Each piece is removed on its own after a random 3 to 10 seconds.
                Destroy(rascalPart.gameObject, UnityEngine.Random.Range(3f, 10f));
            }
        }

        protected override StateFunction[] CreateStateFunctions()
        {
            var result = new StateFunction[3];

            result[0] = new StateFunction()
            {
                TotalTime = .25f,
                Function = OnSquishUpdate
            };

            result[1] = new StateFunction()
            {
                TotalTime = 0f,
                Function = OnCreateExplosionEffect
            };

            result[2] = new StateFunction()
            {
                TotalTime = 0f,
                Function = OnExplodeUpdate
            };

            return result;
        }

        /// <summary>
        /// Flattens the rascal's height while x and z stay at 0.8. Progress 0 gives 0.8, 0.5 gives
        /// 0.4, and 0.9 gives 0.08, which is raised to the 0.1 floor.
        /// </summary>
        private void OnSquishUpdate(float progress)
        {
            var yValue = (1f - progress) * modifiedScale;
            if (yValue < .1f)
                yValue = .1f;
            transform.localScale = new Vector3(modifiedScale, yValue, modifiedScale);
        }

        private void OnCreateExplosionEffect(float progress)
        {
            // Only the renderer component is removed, so the rascal disappears while its
            // controller keeps running until OnComplete.
            Destroy(meshRenderer, 0);
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSources[1], 1);
        }

        private void OnExplodeUpdate(float progress)
        {

        }

        protected override void OnComplete()
        {
            mainController.OnExplodeAndDestroyComplete();
        }
    }
}
