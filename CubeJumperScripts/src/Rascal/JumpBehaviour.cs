/*
 * Moves the rascal from StartCube to TargetCube along a ballistic arc over 0.9 seconds.
 * OnStartBehaviour marks both cubes with jump bits, computes the launch force and makes the body
 * kinematic. TimedUpdate then sets the position on that arc every frame, recomputing the force
 * while the group moves. OnComplete clears the bits, calls the base and restores physics. If a
 * never-ending target is ripped away mid-jump, the jump stops and the event horizon behaviour
 * takes over.
 */
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Trajectory;
using UnityEngine;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Rascal
{
    internal class JumpBehaviour : BaseMoveBehavior<RascalMainController>
    {
        private Vector3 originalPosition;
        private Vector3 force;
        private NeverEndingScoringCube neverEndingTarget;

        protected override CubeOccupantType OccupantType
        {
            get { return CubeOccupantType.Rascal; }
        }

        protected override void Awake()
        {
            base.Awake();
            // The same duration is used to compute the force and to turn progress into elapsed
            // time: pct 0.5 means 0.45 seconds along the arc.
            TotalTime = .9f;
        }

        public override bool CheckIfMoveCanBeMade(BaseCube targetCube)
        {
            // Any set bit (Rascal resting, RascalStart leaving, RascalEnd arriving) blocks the move,
            // so only a fully clear cube is a valid target.
            return targetCube.Occupant <= 0;
        }

        protected override void OnStartBehaviour()
        {
            // Without both cubes the jump stops before any occupancy bit is set.
            if (StartCube == null || TargetCube == null)
            {
                enabled = false;
                return;
            }

            if (TargetCube.JumperCubeType == BaseCube.CubeType.NeverEnding)
            {
                neverEndingTarget = TargetCube as NeverEndingScoringCube;
            }
            
            // Marks the start cube as being left (RascalStart) and the target as being arrived at
            // (RascalEnd), so other occupants treat both as taken during the jump.
            StartCube.Occupant |= (int)CubeOccupantType.RascalStart;
            TargetCube.Occupant |= (int)CubeOccupantType.RascalEnd;
            originalPosition = transform.position;
            force = TrajectoryCalculation.GetForce(StartCube.ActiveTarget.transform.position, TargetCube.ActiveTarget.transform.position, TotalTime);
            // Kinematic and gravity-free, so physics does not fight the position written every
            // frame.
            mainController.TurnOnIsKinematic();
            mainController.AnimationController.Play(RascalToken.JumpAnimationName);
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSources[0], 1);
        }

        protected override void TimedUpdate(float pct)
        {
            // The check itself enables the event horizon behaviour; here the jump only drops its
            // target and stops.
            if (CheckIfNeverEndingCubeHasBeenRippedAway())
            {
                neverEndingTarget = null;
                enabled = false;
                return;
            }

            if (StartCube == null)
                return;

            // The cubes move with the group, so the arc is rebuilt from the current positions of
            // both targets.
            if (mainController.Group.IsMoving)
            {
                force = TrajectoryCalculation.GetForce(StartCube.ActiveTarget.transform.position, TargetCube.ActiveTarget.transform.position, TotalTime);
            }

            // The point is computed from where the start target is now, so the arc follows a
            // moving group.
            var newTransformPosition = TrajectoryCalculation.GetPoint(force, StartCube.ActiveTarget.transform.position, pct * TotalTime);
            transform.position = newTransformPosition;
        }

        protected override void OnComplete()
        {
            // Toggling off only when the bit is set, because XOR on an unset bit would set it
            // instead.
            if ((StartCube.Occupant & (int)CubeOccupantType.RascalStart) == (int)CubeOccupantType.RascalStart)
            {
                StartCube.Occupant ^= (int)CubeOccupantType.RascalStart;
            }

            if ((TargetCube.Occupant & (int)CubeOccupantType.RascalEnd) == (int)CubeOccupantType.RascalEnd)
            {
                TargetCube.Occupant ^= (int)CubeOccupantType.RascalEnd;
            }

            base.OnComplete();
            mainController.TurnOffIsKinematic();
        }

        private bool CheckIfNeverEndingCubeHasBeenRippedAway()
        {
            if (neverEndingTarget != null && neverEndingTarget.HasBeenRippedAway)
            {
                mainController.ActivateEventHorizonBehaviour();
                return true;
            }

            return false;
        }
    }
}
