/*
 * Compresses and then releases a springboard in two timed states. For 0.2 seconds it squashes the
 * spring to 30% height and lowers the top board; for the next 0.1 seconds it restores both. The
 * jumper is pinned to the controller's active target during both states. Once recoil progress
 * passes 0.6, the jumper is released through the controller a single time, guarded by
 * hasReleasedJumper, which OnStartBehaviour resets for each run. The spring is detached from this
 * transform at start and reattached on completion.
 */
using DormeNix.Common.Behaviours;
using UnityEngine;

namespace CubeJumper.Scripts.Cube.Behaviours
{

    /// <summary>
    /// Controls the behaviors associated with a springboard platform
    /// </summary>
    internal class SpringboardBehaviour : StateTimedBehaviour<SpringboardPlatformController>
    {
        PlayPauseHandlingBehaviour playPauseBehaviour;

        Vector3 normalSpringScale;
        Vector3 targetSpringScale;

        Vector3 normalTopBoardOffset;
        Vector3 targetTopBoardOffset;

        Vector3 normalTopBoardPosition;
        Vector3 targetTopBoardPosition;

        /// <summary>
        /// Ensures ReleaseJumper fires once per run even though RecoilUpdate runs every frame after
        /// the 0.6 threshold.
        /// </summary>
        bool hasReleasedJumper = false;

        protected override void Awake()
        {
            base.Awake();

            playPauseBehaviour = GetComponent<PlayPauseHandlingBehaviour>();

            normalSpringScale = new Vector3(1f, 1f, 1f);
            targetSpringScale = new Vector3(1f, 0.3f, 1f);

            normalTopBoardOffset = transform.position - mainController.TopBoard.position;
            // This always evaluates to (0, 0.08, 0), so the compressed board sits 0.08 units below
            // this transform's position.
            targetTopBoardOffset = transform.position - new Vector3(transform.position.x, transform.position.y - 0.08f, transform.position.z);

        }

        protected override void OnComplete()
        {
            // Reattaches the spring that OnStartBehaviour detached.
            mainController.Spring.parent = transform;
        }

        protected override StateFunction[] CreateStateFunctions()
        {
            StateFunction[] stateFunctions = new StateFunction[2];
            stateFunctions[0] = new StateFunction()
            {
                Function = CompressUpdate,
                TotalTime = 0.2f
            };

            stateFunctions[1] = new StateFunction()
            {
                Function = RecoilUpdate,
                TotalTime = 0.1f
            };

            return stateFunctions;
        }

        protected override void OnStartBehaviour()
        {
            // Captured at the start of each run, so compression begins from wherever the board
            // currently is.
            normalTopBoardPosition = mainController.TopBoard.position;
            targetTopBoardPosition = transform.position - targetTopBoardOffset;

            // The spring stays detached while it is scaled and is only reparented in OnComplete.
            mainController.Spring.parent = null;

            hasReleasedJumper = false;
        }

        private void CompressUpdate(float percent)
        {
            UseScaledTime = playPauseBehaviour.IsPaused;

            mainController.Spring.localScale = Vector3.Lerp(normalSpringScale, targetSpringScale, percent);
            mainController.TopBoard.position = Vector3.Lerp(normalTopBoardPosition, targetTopBoardPosition, percent);
            mainController.Jumper.transform.position = mainController.ActiveTarget.transform.position;
        }

        private void RecoilUpdate(float percent)
        {
            UseScaledTime = playPauseBehaviour.IsPaused;

            mainController.Spring.localScale = Vector3.Lerp(targetSpringScale, normalSpringScale, percent);
            mainController.TopBoard.position = Vector3.Lerp(targetTopBoardPosition, normalTopBoardPosition, percent);
            mainController.Jumper.transform.position = mainController.ActiveTarget.transform.position;

            // With a recoil of 0.1 seconds, the release happens about 0.06 seconds in; frames at
            // or below 0.6 keep the jumper on the target.
            if (percent <= .6f)
            {
                mainController.Jumper.transform.position = mainController.ActiveTarget.transform.position;
            }
            else if(percent > .6f && !hasReleasedJumper)
            {
                hasReleasedJumper = true;
                mainController.ReleaseJumper();
            }
        }
    }
}
