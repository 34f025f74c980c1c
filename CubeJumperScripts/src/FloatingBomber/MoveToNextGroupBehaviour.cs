/*
 * Flies the bomber to a randomly chosen stopping point of the active cube group along a curve,
 * turning it to that point's rotation on the way. On arrival it reports to the main controller,
 * which either switches side or starts shooting.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using DormeNix.Common.Behaviours.Movement;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Curves;
using UnityEngine;

namespace CubeJumper.Scripts.FloatingBomber {
    internal class MoveToNextGroupBehaviour : SmoothTimedBehaviour<FloatingBomberMainController> {
        private Quaternion originalRotation;
        public float Speed;
        private Vector3[] curve;
        private Transform currentStoppingPoint;

        protected override void Awake() {
            enabled = false;
            base.Awake();

            // Four control points, allocated once and refilled on each start.
            curve = new Vector3[4];
        }

        protected override void OnComplete() {            
            // Cleared before the callback, because the callback can start a new shot that reads
            // this flag.
            mainController.IsFlyingToNewCubeGroup = false;
            mainController.OnMoveToNewPositionComplete();
        }

        protected override void OnStartBehaviour() {
            mainController.CurrentStoppingPointIndex = UnityEngine.Random.Range(0, GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.BomberPositions.Length);
            currentStoppingPoint = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.BomberPositions[mainController.CurrentStoppingPointIndex].transform;
            originalRotation = transform.rotation;
            curve[0] = transform.position;
            // The middle control points lift the path 3 units above both ends. The curve's length
            // divided by Speed gives the duration: a 12-unit curve at Speed 4 takes 3 s.
            curve[1] = transform.position + Vector3.up * 3;
            curve[2] = currentStoppingPoint.position + Vector3.up * 3;
            curve[3] = currentStoppingPoint.position;
            var distance = Curve.GetDistance(curve);
            TotalTime = distance / Speed;
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSources[2],1);
        }       

        protected override void TimedUpdate(float pct) {
            transform.position = Curve.Bezier(curve, pct);
            transform.rotation = Quaternion.Slerp(originalRotation, currentStoppingPoint.rotation, pct);
            // Update in the main controller returns early while this behaviour is enabled, so the
            // cannon is held at the hands here.
            mainController.SetCannonToHandsNormal();
        }
    }
}
