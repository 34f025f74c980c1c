using CubeJumper.Scripts.Cube;
using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Trajectory;
using UnityEngine;

namespace CubeJumper.Scripts.FloatingBomber
{
    /// <summary>
    /// Throws the cannon along a parabola from the cannon holder hands to the side that
    /// it was suppose to go to.
    /// </summary>
    class ThrowCannonBehaviour : TimedBehaviour<FloatingBomberMainController>
    {
        /// <summary>
        /// The velocity that the cannon will be going to possess
        /// </summary>
        private Vector3 force; 
        /// <summary>
        /// The initial rotation axis of the cannon, the one that will
        /// be rotating the cannon.
        /// </summary>
        private Vector3 startAxis;
        /// <summary>
        /// The original rotation of the cannon.
        /// </summary>
        private Quaternion originalRotation;
        /// <summary>
        /// The initial position of the cannon.
        /// </summary>
        private Vector3 startingPosition;
        /// <summary>
        /// The end position of the cannon.
        /// </summary>
        private Vector3 endingPosition;
        /// <summary>
        /// The current active cube group
        /// </summary>
        private CubeGroup currentGroup;
        /// <summary>
        /// The stopping transform that we are in the middle of throwing the cannon to.
        /// </summary>
        private Transform currentStoppingTransform;
        /// <summary>
        /// Where the throw started, from the bomber.
        /// </summary>
        private Vector3 startingOffset;
        /// <inheritdoc />
        /// <summary>
        /// Is the function that will be called when this function is activated.
        /// </summary>
        protected override void OnStartBehaviour()
        {
            currentGroup = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup;
            // Caches the stop chosen by SpawnBehaviour so the bomber can be snapped back to it if
            // the group moves.
            currentStoppingTransform = currentGroup
                .BomberPositions[mainController.CurrentStoppingPointIndex].transform;
            CalculateStartAndEndPositions();
            CalculateForceAndRotation();
            startingOffset = startingPosition - transform.position;
            mainController.IsCannonAirBorne = true;
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSources[3], 1f);
        }
        /// <summary>
        /// Calculates the initial and ending position of the cannon.
        /// </summary>
        private void CalculateStartAndEndPositions()
        {
            startingPosition = mainController.Cannon.transform.position;
            // The cannon flies to the catch point on the side it is currently on; OnComplete then
            // flips CurrentSide.
            endingPosition = mainController.CurrentSide == Constants.FloatingBomberSide.Right
                ? mainController.RightCatchTransform.transform.position
                : mainController.LeftCatchTransform.position;
        }
        /// <summary>
        /// Calculates the force and the start axis for the cannon.
        /// </summary>
        private void CalculateForceAndRotation()
        {
            // The force is solved so the trajectory reaches the catch point exactly at TotalTime.
            force = TrajectoryCalculation.GetForce(startingPosition, endingPosition, TotalTime);
            startAxis = mainController.Cannon.transform.right;
            originalRotation = mainController.Cannon.transform.rotation;
        }
        protected override void TimedUpdate(float progress)
        {
            // While the group moves, the bomber is pinned to its stop and the arc is solved again
            // from the throwing hand, which moved with the bomber, so it still lands in the other
            // hand; the spin keeps its start.
            if (currentGroup.IsMoving)
            {
                transform.position = currentStoppingTransform.position;
                transform.rotation = currentStoppingTransform.rotation;
                CalculateStartAndEndPositions();
                startingPosition = transform.position + startingOffset;
                force = TrajectoryCalculation.GetForce(startingPosition, endingPosition, TotalTime);
            }
            Vector3 point = TrajectoryCalculation.GetPoint(force,
                                                           startingPosition,
                                                           totalDeltaTime);
            mainController.Cannon.transform.position = point;
            // One full 360 degree spin over the throw, about the cannon's starting right axis.
            mainController.Cannon.transform.rotation = Quaternion.AngleAxis(360 * progress, startAxis) * originalRotation;
        }

        protected override void OnComplete()
        {
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSources[4], 1f);
            mainController.IsCannonAirBorne = false;
            // Toggles the side so the next throw goes back to the other hand.
            if(mainController.CurrentSide == Constants.FloatingBomberSide.Right)
                mainController.CurrentSide = Constants.FloatingBomberSide.Left;
            else
                mainController.CurrentSide = Constants.FloatingBomberSide.Right;
            // Shooting only resumes if the bomber is not leaving for another group.
            if(!mainController.IsFlyingToNewCubeGroup)
                mainController.OnReadyToShoot();
        }
    }
}
