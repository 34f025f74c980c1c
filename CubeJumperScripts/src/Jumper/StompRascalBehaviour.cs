/*
 * Rascal stomp, a JumpBehaviour variant that JumperMainController starts when the target cube
 * holds a rascal without a bomber. It keeps the base movement but fixes the duration at 1.3, plays
 * the hard-stomp animation, and makes the rascal found by name turn to face the jumper. While it
 * runs, the jump and animator use scaled time. When it finishes, it passes its StartCube to the
 * regular JumpBehaviour on the same object, restores unscaled animator time, and reports the
 * landing to JumperMainController.OnJumpComplete.
 */
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Rascal;
using DormeNix.Common.Events;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Jumper
{
    class StompRascalBehaviour : JumpBehaviour
    {
        private RascalMainController rascalMainController;
        private JumpBehaviour regularJumpBehaviour;


        protected override void Awake()
        {
            base.Awake();
            regularJumpBehaviour = GetComponent<JumpBehaviour>();
        }

        protected override void OnStartBehaviour()
        {
            base.OnStartBehaviour();
            // Switched to scaled time after the base start, so the stomp follows the game's time
            // scale.
            UnScaledTime = false;
            mainController.AnimationController.updateMode = AnimatorUpdateMode.Normal;
            
        }

        protected override void SetTotalTime()
        {
            // CurrentJumpTime on the controller is overwritten too, so both read 1.3 during a
            // stomp.
            TotalTime = mainController.CurrentJumpTime = 1.3f;
        }

        protected override void LookAtAndPlayAnimation(Vector3 lookAt)
        {
            transform.rotation = Quaternion.LookRotation(lookAt, Vector3.up);
            mainController.PlayAnimation(JumperTokens.HardStompAnimationName);
            

            // The rascal is looked up by GameObject name each time a stomp starts. If none is
            // found, the stomp still plays without making it face the jumper.
            var rascalObject = GameObject.Find(RascalToken.GameObjectName);
            if (rascalObject != null)
            {
                rascalMainController = rascalObject.GetComponent<RascalMainController>();
                rascalMainController.FaceJumperToGetCrushed(transform.position);
            }
        }

        private void OnStompRascalContact()
        {
            // Explodes the rascal found when the stomp started; it does nothing if none was found
            // then.
            if (rascalMainController != null)
            {
                rascalMainController.ExplodeAndDestroy();
            }
        }

        protected override void OnComplete()
        {
            base.OnComplete();

            // Keeps the regular jump's start cube in step with where the stomp ended, since later
            // jumps and the void checks read it.
            regularJumpBehaviour.SetStartingCube(StartCube);

            mainController.AnimationController.updateMode = AnimatorUpdateMode.UnscaledTime;
        }

        protected override void OnJumpComplete(BaseCube startCube)
        {
            // Reports the stored StartCube to the controller rather than the parameter.
            mainController.OnJumpComplete(StartCube);
        }
    }
}
