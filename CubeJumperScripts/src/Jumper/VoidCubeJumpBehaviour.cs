/*
 * Plays the fall off a void cube. On start it hands the jumper to physics, raises the centre of
 * mass, picks a front or back flip from the target direction, and applies an impulse computed by
 * TrajectoryCalculation from the current cube toward the target. Each WhileUpdate counts unscaled
 * time through the first second, playing audio source 5 at the halfway mark. After that it keeps
 * playing the matching falling animation. SetTargetCube must be called before the behaviour
 * starts, as JumperMainController does.
 */
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.States;
using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Trajectory;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Jumper
{
    public class VoidCubeJumpBehaviour : WhileBehaviour<JumperMainController>
    {
        private Vector3 target;

        private float time;

        private bool isDoingBackFlip;
        private bool hasPlayedAudio;

        /// <summary>
        /// Both are reset in OnStartBehaviour; with initialAnimationTime at 1, the audio fires at
        /// 0.5 seconds and the flip phase ends at 1 second.
        /// </summary>
        protected bool hasCompletedFlip;
        protected float initialAnimationTime;
        

        public void SetTargetCube(BaseCube targetCube)
        {
            target = targetCube.ActiveTarget.transform.position;
        }

        public override void WhileUpdate()
        {
            if (!hasCompletedFlip)
            {
                // Unscaled delta keeps this timer counting even when the time scale is 0.
                time += Time.unscaledDeltaTime;
                if (!hasPlayedAudio && time >= initialAnimationTime*0.5f)
                {
                    GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSources[5], 1f);
                    hasPlayedAudio = true;
                }
                if (time >= initialAnimationTime)
                    hasCompletedFlip = true;
            }
            else if (isDoingBackFlip)
            {
                // Once the flip phase is over, the falling animation is requested on every update.
                mainController.PlayAnimation(JumperTokens.FallingBackwardAnimationName);
            }
            else
            {
                mainController.PlayAnimation(JumperTokens.FallingForwardAnimationName);
            }
        }

        protected override void OnComplete()
        {
        }

        protected override void OnStartBehaviour()
        {
            time = 0;
            mainController.TurnOffIsKinematic();

            // Raised 0.4 units above the origin for the fall; OnJumpComplete sets it back to zero.
            mainController.RigidBody.centerOfMass = Vector3.up * 0.4f; 
            isDoingBackFlip = mainController.CheckIfJumperShouldDoBackflip();

            if (isDoingBackFlip)
            {
                mainController.PlayAnimation(JumperTokens.BackFlipAndFallAnimationName);
            }
            else
            {
                mainController.PlayAnimation(JumperTokens.FrontFlipAndFallAnimationName);
                
                // Only the front flip turns the jumper to face the target. A back flip is chosen
                // only when the target is behind, so it keeps its current facing.
                var relativePos = new Vector3(target.x, transform.position.y, target.z) - transform.position;
                transform.rotation = Quaternion.LookRotation(relativePos, Vector3.up);
            }

            // The launch point is the current cube's ActiveTarget minus the centre of mass set
            // above. The impulse is applied 0.6 units above the jumper's position.
            var forceVector = TrajectoryCalculation.GetForce(mainController.GetCurrentCube().ActiveTarget.transform.position - mainController.RigidBody.centerOfMass, target, 1.1f);
            mainController.RigidBody.AddForceAtPosition(forceVector, transform.position + Vector3.up * 0.6f, ForceMode.Impulse);
            hasCompletedFlip = false;
            hasPlayedAudio = false;
            initialAnimationTime = 1f;
        }
    }
}
