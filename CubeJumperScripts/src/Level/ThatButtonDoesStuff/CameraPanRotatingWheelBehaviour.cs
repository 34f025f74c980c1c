/*
 * Moves the main camera out along a Bezier path through three pan targets, leaves it alone for a
 * phase, then brings it back along the same points in reverse. Awake fills the fixed points of
 * both curves once; OnStartBehaviour fills the remaining slot of each with the camera's position
 * at that moment and records its rotation. As a result, each run starts and ends wherever the
 * camera was when it began. Rotation turns toward the third target's rotation and back again.
 * CreateStateFunctions lists three phases of 2 seconds each, in the order pan out, idle, pan in.
 */
using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.States;
using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Curves;
using UnityEngine;

namespace CubeJumper.Scripts.Level.ThatButtonDoesStuff
{
    public class CameraPanRotatingWheelBehaviour : StateTimedBehaviour<ThatButtonDoesStuffLevelController>
    {
        /// <summary>
        /// Slot 0 is refilled with the camera position on every start; slots 1 to 3 hold targets 0,
        /// 1 and 2 from Awake.
        /// </summary>
        private Vector3[] panOutCurve;
        /// <summary>
        /// Mirror of panOutCurve: slots 0 to 2 hold targets 2, 1 and 0, and slot 3 is the camera's
        /// start position, so the pan ends where it began.
        /// </summary>
        private Vector3[] panInCurve;
        private Quaternion startRotation;
        
        protected override void Awake()
        {
            base.Awake();
            panOutCurve = new Vector3[4];
            panInCurve = new Vector3[4];
            
            // Needs at least three entries in RotateWheelCameraPanTargets; positions are copied
            // here once, so moving a target later does not change the path.
            panOutCurve[1] = mainController.RotateWheelCameraPanTargets[0].position;
            panOutCurve[2] = mainController.RotateWheelCameraPanTargets[1].position;
            panOutCurve[3] = mainController.RotateWheelCameraPanTargets[2].position;
            
            panInCurve[0] = mainController.RotateWheelCameraPanTargets[2].position;
            panInCurve[1] = mainController.RotateWheelCameraPanTargets[1].position;
            panInCurve[2] = mainController.RotateWheelCameraPanTargets[0].position;
        }

        protected override void OnStartBehaviour()
        {
            // Filled on every start rather than in Awake, so a second press pans from wherever the
            // camera is at that time.
            panOutCurve[0] = mainController.CameraTransform.position;
            panInCurve[3] =  mainController.CameraTransform.position;
            startRotation = mainController.CameraTransform.rotation;
        }

        protected override StateFunction[] CreateStateFunctions()
        {
            return new[]
            {
                new StateFunction{TotalTime = 2.0f, Function = OnPanOutUpdate},
                new StateFunction{TotalTime = 2.0f, Function = OnIdleWatchUpdate},
                new StateFunction{TotalTime = 2.0f, Function = OnPanInUpdate}
            };
        }

        /// <summary>
        /// Quaternion.Slerp clamps progress to 0..1, so the rotation cannot overshoot the target's
        /// rotation.
        /// </summary>
        private void OnPanOutUpdate(float progress)
        {
            mainController.CameraTransform.position = Curve.Bezier(panOutCurve, progress);
            mainController.CameraTransform.rotation = 
                Quaternion.Slerp(startRotation, mainController.RotateWheelCameraPanTargets[2].rotation, progress);
        }
        
        /// <summary>
        /// Nothing moves here, so the camera keeps the pan-out pose for the whole idle phase.
        /// </summary>
        private void OnIdleWatchUpdate(float progress)
        {
            
        }

        private void OnPanInUpdate(float progress)
        {
            mainController.CameraTransform.position = Curve.Bezier(panInCurve, progress);
            // The reverse of the pan-out turn: it starts from the third target's rotation and ends
            // at the rotation recorded at start.
            mainController.CameraTransform.rotation = 
                Quaternion.Slerp(mainController.RotateWheelCameraPanTargets[2].rotation, startRotation, progress);
        }

        protected override void OnComplete()
        {
        }
    }
}
