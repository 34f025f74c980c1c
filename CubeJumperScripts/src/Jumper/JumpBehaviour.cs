/*
 * Moves the jumper along a ballistic arc to the target cube's active target over CurrentJumpTime
 * seconds of unscaled time, with a front or back flip animation sped up to fit. If a never-ending
 * target is ripped away mid-jump, the event horizon behaviour is activated and the jump stops
 * unless the target is a traveling platform. On completion it updates the back-flip achievement
 * streak, restores physics and reports the jump; subclasses can change the duration, animation and
 * completion call.
 */
using CubeJumper.Scripts.Constants;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Trajectory;
using UnityEngine;
using BaseCube = CubeJumper.Scripts.Cube.BaseCube;
using NeverEndingScoringCube = CubeJumper.Scripts.Cube.NeverEndingScoringCube;

namespace CubeJumper.Scripts.Jumper
{
    internal class JumpBehaviour : BaseMoveBehavior<JumperMainController>
    {
        protected Vector3 force;
        protected Vector3 originalPosition;
        protected Vector3 target;
        private bool isDoingBackFlip;
        private int backFlipCount;
        private NeverEndingScoringCube neverEndingTarget;

        /// <summary>
        /// Gets the type of the occupant.
        /// </summary>
        /// <value>The type of the occupant.</value>
        protected override CubeOccupantType OccupantType
        {
            get { return CubeOccupantType.Jumper; }
        }

        // the move can be made as long as no jumper occupies the target cube
        public override bool CheckIfMoveCanBeMade(BaseCube targetCube)
        {
            // Occupant is a bit mask, so other occupants can share the cube; only the jumper bit
            // blocks the move.
            return (targetCube.Occupant & (int)CubeOccupantType.Jumper) != (int)CubeOccupantType.Jumper;
        }

        protected override void OnStartBehaviour()
        {
            // The timer and the animator both use unscaled time, so the arc and the flip keep the
            // same clock whatever Time.timeScale is.
            UnScaledTime = true;
            SetTotalTime();
            mainController.AnimationController.updateMode = AnimatorUpdateMode.UnscaledTime;
            originalPosition = transform.position;
            target = TargetCube.ActiveTarget.transform.position;
            force = TrajectoryCalculation.GetForce(originalPosition, target, mainController.CurrentJumpTime);
            mainController.TurnOnIsKinematic();
            isDoingBackFlip = mainController.CheckIfJumperShouldDoBackflip();
            // Flattened to the jumper's own height so the facing only turns around the vertical
            // axis.
            Vector3 toLook = new Vector3(target.x, transform.position.y, target.z) - transform.position;
            LookAtAndPlayAnimation(toLook);
            // One animation cycle fits the jump: a 0.5 second jump gives speed 2; JumpTime is used
            // when CurrentJumpTime is not positive.
            mainController.AnimationController.speed = mainController.CurrentJumpTime > 0f ?
                                                       1 / mainController.CurrentJumpTime :
                                                       1 / mainController.JumpTime;
            // Sound 0 plays by default and sound 2 when leaving a springboard, traveling platform
            // or push button.
            int index = 0;
            switch (StartCube.JumperCubeType)
            {
                case BaseCube.CubeType.SpringBoard:
                case BaseCube.CubeType.TravelingPlatform:
                case BaseCube.CubeType.PushButton:
                    index = 2;
                    break;
            }
            if (TargetCube.JumperCubeType == BaseCube.CubeType.NeverEnding)
            {
                neverEndingTarget = TargetCube as NeverEndingScoringCube;
            }
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSources[index], 1f);
        }

        protected virtual void SetTotalTime()
        {
            TotalTime = mainController.CurrentJumpTime;
        }

        protected virtual void LookAtAndPlayAnimation(Vector3 lookAt)
        {
            // A back flip keeps the current facing; only a front flip first turns toward the
            // target.
            if(isDoingBackFlip)
            {
                mainController.PlayAnimation(JumperTokens.BackFlipAnimationName);
            }
            else
            {
                transform.rotation = Quaternion.LookRotation(lookAt, Vector3.up);
                mainController.PlayAnimation(JumperTokens.FrontFlipAnimationName);
            }

        }

        protected override void TimedUpdate(float pct)
        {
            if(CheckIfNeverEndingCubeHasBeenRippedAway())
            {
                if (TargetCube.JumperCubeType != BaseCube.CubeType.TravelingPlatform)
                {
                    neverEndingTarget = null;
                    enabled = false;
                    return;
                }
            }
            // pct times CurrentJumpTime is the elapsed time on the arc, so at pct 1 the jumper is
            // at the point the force was solved to reach.
            var point = TrajectoryCalculation.GetPoint(force,
                                                       originalPosition,
                                                       mainController.CurrentJumpTime * pct);
            transform.position = point;
        }

        protected override void OnComplete()
        {
            if (GameManagerController<CubeJumperGameManager>.Instance.AchievementsService.IsSignedIn)
            {
                if (!GameManagerController<CubeJumperGameManager>.Instance.AchievementsService.CheckIfAchievementIsUnlocked(AchievementToken.FlipLikeABoss))
                {
                    // Consecutive back flips are counted and any front flip resets the count; the
                    // fourth in a row unlocks the achievement, counted only while signed in and
                    // not yet unlocked.
                    if(isDoingBackFlip)
                    {
                        backFlipCount++;
                        if(backFlipCount >= 4)
                        {
                            GameManagerController<CubeJumperGameManager>.Instance.AchievementsService.UnlockAchievement(AchievementToken.FlipLikeABoss);
                        }
                    }
                    else
                    {
                        backFlipCount = 0;
                    }
                }
            }
            base.OnComplete();
            mainController.TurnOffIsKinematic();
            OnJumpComplete(StartCube);
        }

        protected virtual void OnJumpComplete(BaseCube startCube)
        {
            mainController.OnJumpComplete(startCube);
        }

        /// <summary>
        /// Each call that finds the target ripped away also activates the event horizon behaviour,
        /// not just reports it.
        /// </summary>
        private bool CheckIfNeverEndingCubeHasBeenRippedAway()
        {
            if(neverEndingTarget != null &&
                neverEndingTarget.HasBeenRippedAway)
            {
                mainController.ActivateEventHorizonBehaviour();
                return true;
            }
            return false;
        }
    }
}
