/*
 * Runs the landing squash of a normal pill as two timed phases from the StateTimedBehaviour base.
 * The pill squashes to 60% height, then springs back, and each phase lasts the controller's
 * FlattenTime. When both phases finish, the controller picks the next cube to jump to. On a
 * never-ending level each step first checks whether the watched cube has been ripped away; if it
 * has, the pill goes to the event-horizon behaviour and this behaviour stops.
 */
using CubeJumper.Scripts.Cube;
using DormeNix.Common.Behaviours;
using UnityEngine;

namespace CubeJumper.Scripts.Pill
{
    internal class FlattenOnImpactBehaviour : StateTimedBehaviour<PillMainController>
    {
        private Vector3 flattened;
        private Vector3 expanded;

        /// <summary>
        /// Set by PillMainController before each flatten; null turns off the rip-away check, as on
        /// other level types.
        /// </summary>
        internal NeverEndingScoringCube NeverEndingCube;

        protected override void Awake()
        {
            base.Awake();

            flattened = new Vector3(1.0f, 0.6f, 1.0f);
            expanded = new Vector3(1.0f, 1.0f, 1.0f);
        }

        protected override StateFunction[] CreateStateFunctions()
        {
            var stateFunctions = new[]
            {
                 new StateFunction
                 {
                     // FlattenTime is read when this list is built, so it must be set by then;
                     // Launch sets it to 0.40 seconds.
                     TotalTime = mainController.FlattenTime,
                     Function = OnFlattenUpdate
                 },
                 new StateFunction
                 {
                     TotalTime = mainController.FlattenTime,
                     Function = OnExpandUpdate
                 }
             };

            return stateFunctions;
        }

        protected override void OnStartBehaviour()
        {
        }

        private void OnFlattenUpdate(float progress)
        {
            if (!CheckIfNeverEndingCubeHasBeenRippedAway())
            {
                transform.localScale = Vector3.Lerp(expanded, flattened, progress);
            }
            else
            {
                enabled = false;
            }
        }

        private void OnExpandUpdate(float progress)
        {
            if (!CheckIfNeverEndingCubeHasBeenRippedAway())
            {
                transform.localScale = Vector3.Lerp(flattened, expanded, progress);
            }
            else
            {
                enabled = false;
            }
        }

        protected override void OnComplete()
        {
            if (!CheckIfNeverEndingCubeHasBeenRippedAway())
            {
                mainController.ChooseNextTarget();
            }
        }

        /// <summary>
        /// A true result also switches on the event-horizon behaviour, which ignores repeat
        /// requests.
        /// </summary>
        private bool CheckIfNeverEndingCubeHasBeenRippedAway()
        {
            if (NeverEndingCube != null &&
                NeverEndingCube.HasBeenRippedAway)
            {
                mainController.ActivateEventHorizonBehaviour();
                return true;
            }
            return false;
        }
    }
}
