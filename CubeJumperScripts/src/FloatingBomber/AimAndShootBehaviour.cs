/*
 * Turns the bomber toward its current target, fires the cannon, holds while the shot flies and
 * turns back, in four timed phases. OnStartBehaviour caches the active cube group and the stopping
 * point, then computes the aim. While the group moves, every phase re-snaps the bomber to that
 * stopping point and re-aims, so it rides along with the group. OnComplete then either sends the
 * bomber to its next stopping point or leaves the move to the group change.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Trajectory;
using UnityEngine;

namespace CubeJumper.Scripts.FloatingBomber {

    internal class AimAndShootBehaviour : StateTimedBehaviour<FloatingBomberMainController> {
        private Quaternion targetRotation;
        private Vector3 shotForce;
        private CubeGroup currentGroup;
        private Transform currentStoppingTransform;
        private bool isCubeGone;

        #region Inherited Methods

        /// <summary>
        /// Aiming takes 0.6 s, watching 1 s and turning back 0.6 s; the shoot phase has no duration
        /// of its own.
        /// </summary>
        protected override StateFunction[] CreateStateFunctions() {
            return new StateFunction[] {
                new StateFunction {
                    TotalTime = 0.6f,
                    Function = OnTurnAndAimUpdate
                },
                new StateFunction {
                    TotalTime = 0f,
                    Function = OnShoot
                },
                new StateFunction {
                    TotalTime = 1f,
                    Function = OnWatchShotUpdate
                },
                new StateFunction {
                    TotalTime = 0.6f,
                    Function = OnReturnToNormalUpdate
                }
            };
        }

        protected override void OnStartBehaviour() {
            isCubeGone = false;
            // With no target in a never-ending level, setup stops here, before CurrentShotTarget
            // is read and before currentGroup is set. The first phase checks the flag before
            // touching either.
            if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding && mainController.CurrentShotTarget == null) {
                isCubeGone = true;
                return;
            }

            currentGroup = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup;
            currentStoppingTransform = currentGroup.BomberPositions[mainController.CurrentStoppingPointIndex].transform;

            CalculateTargetRotation();
        }
        #endregion

        /// <summary>
        /// Aims from a point one unit in front of the barrel. It gets a launch force using an
        /// offset of half the straight distance, then samples the trajectory using half that
        /// offset. It faces the bomber from its stopping point toward that sample rather than
        /// toward the target itself. Example: a target 8 units away gives offsets 4 and 2.
        /// </summary>
        private void CalculateTargetRotation() {
            var stoppingPoint = mainController.CannonBarrell.position + mainController.CannonBarrell.forward;
            var targetPoint = mainController.CurrentShotTarget.ActiveTarget.transform.position;
            var pointOffset = Vector3.Distance(stoppingPoint, targetPoint) * 0.5f;
            shotForce = TrajectoryCalculation.GetForce(stoppingPoint, targetPoint, pointOffset);
            var targetPoint2 = Vector3.zero;
            TrajectoryCalculation.GetPoint(shotForce, stoppingPoint, pointOffset * 0.5f, ref targetPoint2);
            var targetDirection = targetPoint2 - currentStoppingTransform.position;
            targetRotation = Quaternion.LookRotation(targetDirection, transform.up);
        }

        private void OnTurnAndAimUpdate(float progress) {
            if (isCubeGone) {
                // Ends the shot at once; OnComplete moves the bomber on so it shoots again.
                enabled = false;
                OnComplete();
                return;
            }

            // The bomber is pinned to the moving stopping point and re-aimed each frame, so the
            // blend below ends on a current rotation.
            if (currentGroup.IsMoving) {
                transform.position = currentStoppingTransform.position;
                CalculateTargetRotation();
            }

            transform.rotation = Quaternion.Lerp(currentStoppingTransform.rotation, targetRotation, progress);
        }

        private void OnShoot(float progress) {
            if (currentGroup.IsMoving) {
                transform.position = currentStoppingTransform.position;
            }

            // Plays on the animator layer that the CurrentSide setter weights fully: layer 0 for
            // Right, layer 1 for Left.
            if (mainController.CurrentSide == FloatingBomberSide.Right) {
                mainController.BomberAnimation.Play(FloatingBomberToken.FireFromRightSideAnimationName, 0);
            }
            else {
                mainController.BomberAnimation.Play(FloatingBomberToken.FireFromLeftSideAnimationName, 1);
            }

            mainController.CannonAnimation.Play(FloatingBomberToken.CannonFireAnimationName);

            // Update in the main controller returns early while this behaviour is enabled, so from
            // the shot on the cannon is held at the hands here.
            SetCannonPosition();
        }

        private void OnWatchShotUpdate(float progress) {
            if (currentGroup.IsMoving) {
                transform.position = currentStoppingTransform.position;
                CalculateTargetRotation();
                transform.rotation = targetRotation;
            }

            SetCannonPosition();
        }

        private void OnReturnToNormalUpdate(float progress) {
            if (currentGroup.IsMoving) {
                transform.position = currentStoppingTransform.position;
                CalculateTargetRotation();
            }

            transform.rotation = Quaternion.Lerp(targetRotation, currentStoppingTransform.rotation, progress);
            SetCannonPosition();
        }

        private void SetCannonPosition() {
            mainController.Cannon.transform.position = mainController.HandsNormalTransform.position;
            mainController.Cannon.transform.rotation = mainController.HandsNormalTransform.rotation;
        }

        protected override void OnComplete() {
            isCubeGone = false;
            
            // During a group change, StartMovingToNewCubeGroup starts the flight once this
            // behaviour is disabled, so no stopping-point move is started here.
            if (mainController.IsFlyingToNewCubeGroup) return;
            
            mainController.ChangePositions();
        }
    }
}
