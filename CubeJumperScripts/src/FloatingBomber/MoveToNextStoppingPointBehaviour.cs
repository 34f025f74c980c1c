using CubeJumper.Scripts.Cube;
using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Curves;
using UnityEngine;

namespace CubeJumper.Scripts.FloatingBomber
{
    /// <summary>
    /// Moves the Floating bomber across the scene at a speed of <see cref="Speed"/>, from
    /// <see cref="Source"/> to <see cref="Target"/>.
    /// </summary>
    class MoveToNextStoppingPointBehaviour : StateTimedBehaviour<FloatingBomberMainController>
    {
        /// <summary>
        /// The transform that the floating bomber route will start.
        /// </summary>
        internal Transform Source;
        /// <summary>
        /// The transform that the floating bomber will travel to.
        /// </summary>
        internal Transform Target;
        /// <summary>
        /// The speed of the floating bomber.
        /// </summary>
        public float Speed;
        /// <summary>
        /// The bezier curve that the floating bomber will follow.
        /// </summary>
        private Vector3[] curve;
        /// <summary>
        /// The rotation that the floating bomber will be using
        /// to tilt itself towards its target
        /// </summary>
        private Quaternion tiltTowardsTargetRotation;
        /// <summary>
        /// The current active group.
        /// </summary>
        private CubeGroup currentGroup;
        /// <inheritdoc />
        /// <summary>
        /// Initializes the curve of this behaviour.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            curve = new Vector3[4];
        }
        /// <inheritdoc />
        /// <summary>
        /// Creates all of the state functions of this behaviour.
        /// </summary>
        /// <returns>The state functions.</returns>
        protected override StateFunction[] CreateStateFunctions()
        {
            return new[]
            {
                new StateFunction()
                {
                    TotalTime = .5f,
                    Function = OnTurnTowardsTarget
                },
                new StateFunction()
                {
                    Function = OnTravelTowardsTarget
                }
            };
        }
        /// <inheritdoc />
        /// <summary>
        /// Is the function that will be called when this function is activated.
        /// </summary>
        protected override void OnStartBehaviour()
        {
            currentGroup = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup;
            CalculateCurve();
            CalculateTiltRotation();
            float distance = Curve.GetDistance(curve);
            // The travel phase lasts distance / Speed seconds, so a curve 12 units long at Speed 4
            // takes 3 seconds; a Speed of zero gives an infinite time.
            functions[1].TotalTime = distance / Speed;
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSources[2], 1f);
        }
        /// <summary>
        /// Calculates the bezier curve that the floating bomber will follow.
        /// </summary>
        private void CalculateCurve()
        {
            curve[0] = Source.position;
            // Lerping with t = 1.5 pushes the control point half again past the source, away from
            // the group centre: a group at 0 and a source at 4 gives 6, so the path bows outward
            // around the group.
            curve[1] = Vector3.LerpUnclamped(currentGroup.transform.position, Source.position, 1.5f);
            curve[2] = Vector3.LerpUnclamped(currentGroup.transform.position, Target.position, 1.5f);
            curve[3] = Target.position;
        }
        /// <summary>
        /// Calculates the rotation that the floating bomber will use to
        /// tilt towards its target.
        /// </summary>
        private void CalculateTiltRotation()
        {
            // Aims at a point 2 units below the target so the bomber pitches nose-down while it
            // travels.
            var direction = new Vector3(
                Target.position.x,
                Target.position.y - 2,
                Target.position.z) - transform.position;

            tiltTowardsTargetRotation = Quaternion
                .LookRotation(direction,
                              transform.up);
        }
        /// <summary>
        /// Is the function that runs during the state function that tilts the
        /// floating bomber forward in its travel direction.
        /// </summary>
        /// <param name="progress">The progress.</param>
        private void OnTurnTowardsTarget(float progress)
        {
            // Stops this behaviour whenever the bomber is leaving for a new group, so it does not
            // fight that move.
            if (mainController.IsFlyingToNewCubeGroup)
            {
                enabled = false;
                return;
            }
            // The group can move under the bomber, so the aim is recomputed every frame while it
            // does.
            if (currentGroup.IsMoving)
            {
                CalculateTiltRotation();
            }
            // Holds the bomber at the source while it turns, keeping it on the group if the group
            // moves.
            transform.position = Source.position;
            transform.rotation = Quaternion.Slerp(Source.rotation,
                                                  tiltTowardsTargetRotation,
                                                  progress);
        }
        /// <summary>
        /// Is the function that runs during the state function that travels the
        /// floating bomber towards its target along its travel path.
        /// </summary>
        /// <param name="progress">The progress.</param>
        private void OnTravelTowardsTarget(float progress)
        {
            if (mainController.IsFlyingToNewCubeGroup)
            {
                enabled = false;
                return;
            }
            if (currentGroup.IsMoving)
            {
                // Rebuilds the curve from the group's current position so the path follows a
                // moving group.
                CalculateCurve();
                CalculateTiltRotation();
            }
            // Applying SmoothStep twice gives a stronger ease-in and ease-out than one pass;
            // progress 0.25 becomes about 0.16, then about 0.06.
            float t = Mathf.SmoothStep(0.0f, 1.0f, progress);
            t = Mathf.SmoothStep(0.0f, 1.0f, t);
            transform.rotation = Quaternion.Slerp(tiltTowardsTargetRotation,
                                                  Target.rotation,
                                                  t);
            transform.position = Curve.Bezier(curve, t);
        }
        /// <inheritdoc />
        /// <summary>
        /// The method that is being called when all of the state functions are complete.
        /// </summary>
        protected override void OnComplete()
        {
            mainController.OnMoveToNewPositionComplete();
        }
    }
}
