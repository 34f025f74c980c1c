/*
 * Animates a push-button platform through two timed states of two seconds each: the button moves
 * from its rest position to its pressed position, then back again. The jumper is kept standing on
 * the button's top throughout. Both positions are recomputed every frame from this object's
 * position plus the controller's offsets, so they follow the platform if it moves. ResetPosition
 * snaps the button back to the last computed rest position and turns the behaviour off.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Level;
namespace CubeJumper.Scripts.Cube.Behaviours
{
    using DormeNix.Common.Behaviours;
    using UnityEngine;

    internal class PressButtonBehaviour : StateTimedBehaviour<PushButtonPlatformController>
    {
        PlayPauseHandlingBehaviour playPauseBehaviour;

        Vector3 normal;
        Vector3 pressed;


        /// <summary>
        /// half the height of the button, used to place the jumper on top of it
        /// </summary>
        private float buttonOffset;

        protected override void Awake()
        {
            base.Awake();

            playPauseBehaviour = GetComponent<PlayPauseHandlingBehaviour>();

            Renderer meshRenderer = mainController.PushButton.GetComponent<Renderer>();

            //get the height of the base of the button
            buttonOffset = meshRenderer.bounds.size.y * .5f;
        }
        protected override void OnStartBehaviour()
        {

        }

        protected override StateFunction[] CreateStateFunctions()
        {
            StateFunction[] stateFunctions = new StateFunction[2];
            stateFunctions[0] = new StateFunction()
            {
                TotalTime = 2.0f,
                Function = OnPressingUpdate
            };

            stateFunctions[1] = new StateFunction()
            {
                TotalTime = 2.0f,
                Function = OnDepressingUpdate
            };

            return stateFunctions;
        }

        void OnPressingUpdate(float progress)
        {
            // Refreshed from the pause flag on every frame, so a pause toggled mid-press takes
            // effect on the next update.
            UseScaledTime = playPauseBehaviour.IsPaused;

            CalculatePositions();

            mainController.PushButton.transform.position = Vector3.Lerp(normal, pressed, progress);

            SetJumpersPosition();
        }

        void OnDepressingUpdate(float progress)
        {
            UseScaledTime = playPauseBehaviour.IsPaused;

            CalculatePositions();

            mainController.PushButton.transform.position = Vector3.Lerp(pressed, normal, progress);

            SetJumpersPosition();
        }

        void CalculatePositions()
        {

            // Recomputed on every update rather than cached in Awake, so the lerp endpoints track
            // this transform.
            normal = transform.position + mainController.ButtonOffset;
            pressed = transform.position + mainController.PressedOffset;
        }

        private void SetJumpersPosition()
        {
            Vector3 newPosition = mainController.PushButton.transform.position;
            // Lifts the jumper by half the button height; for a button 0.4 units tall the jumper
            // sits 0.2 above the button's position.
            newPosition.y += buttonOffset;

            mainController.Jumper.transform.position = newPosition;
        }

        protected override void OnComplete()
        {

        }

        public void ResetPosition()
        {
            // Uses the rest position from the most recent update; before any update has run,
            // normal still holds its default value.
            mainController.PushButton.transform.position = normal;
            enabled = false;
        }
    }
}
