/*
 * Drops the jumper from its spawn position straight down to the point a downward raycast hits,
 * spinning it two full turns while progress runs. The body is made kinematic for the drop and
 * given back to physics in OnComplete.
 */
using DormeNix.Common.Behaviours.Movement;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Jumper
{
    class SpawnBehaviour : SmoothTimedBehaviour<JumperMainController>
    {
        private Vector3 start;
        private Vector3 end;

        private float rotationOffset;

        

        protected override void OnStartBehaviour()
        {
            rotationOffset = transform.rotation.eulerAngles.y;

            start = transform.position;
            
            var ray = new Ray(start, Vector3.up * -1.0f);
            RaycastHit hit;
            hit = new RaycastHit();
            // If the ray hits nothing, hit keeps its default value, so end becomes the world
            // origin.
            Physics.Raycast(ray, out hit);
            end = hit.point;

            mainController.TurnOnIsKinematic();

            mainController.AnimationController.Play(JumperTokens.SpawnAnimationName,-1);
        }

        protected override void TimedUpdate(float progress)
        {
            // Example: at progress 0.5 the jumper has turned 360 degrees and is halfway down; at
            // progress 1 it has turned 720 degrees and reached the hit point.
            transform.rotation = Quaternion.AngleAxis(rotationOffset + progress * 720f, transform.up);
            transform.position = Vector3.Lerp(start, end, progress);
        }

        protected override void OnComplete()
        {
            mainController.TurnOffIsKinematic();
        }
    }
}
