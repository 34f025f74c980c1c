/*
 * Moves a pill along a timed ballistic arc to a target cube, built on the BaseMoveBehavior move
 * framework. At the start of a move it takes the origin from the cannon's shot source or from the
 * start cube, and computes the launch force for the controller's FlightTime. Each frame it places
 * the pill at the arc point for the elapsed share of that time. A pill fresh from the cannon also
 * grows from cannon scale to full size on the way. If a never-ending target cube is ripped away in
 * flight, physics takes over and the event-horizon behaviour starts.
 */
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Constants;
using DormeNix.Common.Math.Trajectory;
using UnityEngine;

namespace CubeJumper.Scripts.Pill
{
    internal class JumpBehaviour : BaseMoveBehavior<PillMainController>
    {
        private Vector3 originalPosition;
        private Vector3 force;
        private Vector3 normalScale;

        private NeverEndingScoringCube neverEndingTarget;
        private bool expandScale;

        protected override CubeOccupantType OccupantType
        {
            get { return cubeOccupant; }
        }

        protected override void Awake()
        {
            base.Awake();
            cubeOccupant = CubeOccupantType.Pill;
            normalScale = new Vector3(1f, 1f, 1f);
            // The main controller's Awake may not have run yet, so its body is looked up here.
            mainController.Rigidbody = GetComponent<Rigidbody>();
            // Kinematic with no gravity, so only this script's position updates move the pill
            // during a jump.
            mainController.TurnOnIsKinematic();
        }

        public override bool CheckIfMoveCanBeMade(BaseCube targetCube)
        {
            // Occupant is compared as a number, and a cube qualifies only when its value does not
            // exceed the Jumper flag.
            return targetCube.Occupant <= (int)CubeOccupantType.Jumper;
        }

        protected override void OnStartBehaviour()
        {
            if (TargetCube.JumperCubeType == BaseCube.CubeType.NeverEnding)
            {
                neverEndingTarget = TargetCube as NeverEndingScoringCube;
            }

            TotalTime = mainController.FlightTime;
            // Full scale (1,1,1) has a squared length of exactly 3, so it does not grow. The
            // cannon scale (0.3,0.3,0.3) gives 0.27, so a launched pill grows.
            expandScale = transform.localScale.sqrMagnitude < 3f;
            CalculateForce();
        }

        private void CalculateForce()
        {
            if(StartCube == null)
            {
                // Pill/Rascal was just launched from the cannon
                originalPosition = mainController.ShotSource;
            }
            else
            {
                // Pill/Rascal has already landed previously
                originalPosition = StartCube.ActiveTarget.transform.position;
            }
            force = TrajectoryCalculation.GetForce(originalPosition, TargetCube.ActiveTarget.transform.position, mainController.FlightTime);
        }

        protected override void TimedUpdate(float pct)
        {
            if (CheckIfNeverEndingCubeHasBeenRippedAway())
            {
                neverEndingTarget = null;
                enabled = false;
                return;
            }

            // While the target's group moves, the force is recomputed each frame toward the
            // target's current position. A launched pill's ShotSource helper is parented to the
            // target, so its origin moves along too.
            if (TargetCube.Group.IsMoving)
            {
                CalculateForce();
                transform.rotation = TargetCube.Group[0].transform.rotation;
            }

            var seconds = mainController.FlightTime * pct;
            var position = TrajectoryCalculation.GetPoint(force, originalPosition, seconds);
            transform.position = position;

            if (expandScale)
            {
                transform.localScale = Vector3.Lerp(mainController.CannonShotScale, normalScale, pct);
            }
        }

        protected override void OnComplete()
        {
            base.OnComplete();

            if (TargetCube != null)
            {
                // Snaps to the exact landing point, so the pill ends on the target whatever the
                // frame timing was.
                transform.position = TargetCube.ActiveTarget.transform.position;
            }
        }

        private bool CheckIfNeverEndingCubeHasBeenRippedAway()
        {
            if (neverEndingTarget != null &&
                neverEndingTarget.HasBeenRippedAway)
            {
                // Gravity moves the pill from here on.
                mainController.TurnOffIsKinematic();
                mainController.ActivateEventHorizonBehaviour();                

                return true;
            }
            return false;
        }
    }
}
