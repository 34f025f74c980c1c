/*
 * Moves a traveling platform along a cubic Bézier path to the next cube group while carrying the
 * jumper. At start it disables jumping and activates the group named by the path's first target.
 * It then turns the platform to match that group, records mapped neighbour cubes on the controller
 * and picks a landing cube. The travel time is the curve length divided by Speed; the level, audio
 * and camera are told about the trip, and the landing cube is flagged as platform-locked. Each
 * timed update places the platform on the curve and turns the jumper toward the destination.
 * Completion hands the chosen cube to the controller.
 */
using CubeJumper.Scripts.Blackhole;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Level;
using System.Collections.Generic;

namespace CubeJumper.Scripts.Cube.Behaviours
{
    using DormeNix.Common.Behaviours.Movement;
    using System.Linq;
    using UnityEngine;
    using DormeNix.Common.GameManager;
    using DormeNix.Common.CameraManager;
    using DormeNix.Common.Math.Curves;

    internal class TravelingPlatformTravelBehaviour : SmoothTimedBehaviour<TravelingPlatformController>
    {
        PlayPauseHandlingBehaviour playPauseBehaviour;

        Vector3 destination;
        Vector3[] curve;
        /// <summary>
        /// Landing cube chosen in OnStartBehaviour and passed to the controller in OnComplete.
        /// </summary>
        BaseCube targetCube;

        public float Speed;
        public LevelController Level;

        protected override void Awake()
        {
            base.Awake();
            playPauseBehaviour = GetComponent<PlayPauseHandlingBehaviour>();
            // Holds the four Bézier control points, refilled at every start.
            curve = new Vector3[4];
        }

        protected override void OnStartBehaviour()
        {
            // Jumping stays off for the whole trip.
            GameManagerController<CubeJumperGameManager>.Instance.Jumper.CanJump = false;

            var currentCubeGroups = GameManagerController<CubeJumperGameManager>.Instance.GetCurrentCubeGroups();

            string nextGroupName = mainController.CurrentPath.Target.Targets[0].Group;
            var nextGroup = currentCubeGroups.FirstOrDefault(g => g.name == nextGroupName);

            GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup = nextGroup;
            // assigns platform so that it is angled with the cube group it is traveling to
            transform.rotation = nextGroup.transform.rotation;

            List<BaseCube> potentialTargets = new List<BaseCube>();
            foreach (var target in mainController.CurrentPath.Target.Targets)
            {
                var cube = nextGroup[target.CubeIndex];
                potentialTargets.Add(cube);
                // Mappings are swapped: a target mapped BottomLeft becomes the platform's
                // TopRight, and BottomRight becomes TopLeft; targets with other mappings are only
                // added as landing candidates.
                switch (target.Mapping)
                {
                    case MappingType.BottomLeft:
                        {
                            mainController.TopRight = cube;
                            break;
                        }
                    case MappingType.BottomRight:
                        {
                            mainController.TopLeft = cube;
                            break;
                        }
                }
            }

            // The integer Random.Range excludes its upper bound and yields 0 or 1, so only the
            // first two targets can be picked.
            targetCube = potentialTargets.Count > 1 ? potentialTargets[Random.Range(0, 2)] : potentialTargets[0];
            destination = targetCube.transform.position;

            // The curve ends at the path target's position; the chosen cube's position is used
            // only for facing.
            curve[0] = mainController.CurrentPath.Source.Position;
            curve[1] = mainController.CurrentPath.HandleOne;
            curve[2] = mainController.CurrentPath.HandleTwo;
            curve[3] = mainController.CurrentPath.Target.Position;

            float distance = Curve.GetDistance(curve);

            // For example, a curve 12 units long at Speed 4 gives a 3-second trip; Speed must be
            // nonzero.
            TotalTime = distance / Speed;

            Level.OnTravelingPlatformStarted(TotalTime);

            mainController.AudioSource.pitch = .35f;

            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSource, 1f);
            CameraController<CubeJumperCameraController>.Instance.FollowJumperOnPlatform(mainController, targetCube, TotalTime);

            // The OR keeps any occupant flags the cube already had.
            targetCube.Occupant |= (int)CubeOccupantType.PlatformLocked;
        }

        protected override void TimedUpdate(float pct)
        {
            // Note the inverted flag: unscaled time is used only while the game is not paused.
            UnScaledTime = !playPauseBehaviour.IsPaused;

            Vector3 position = Curve.Bezier(curve, pct);
            transform.position = position;

            mainController.CurrentJumper.transform.position = mainController.ActiveTarget.transform.position;

            // The target is levelled to the jumper's height, so the turn happens only around the
            // vertical axis.
            Vector3 direction = new Vector3(destination.x, mainController.CurrentJumper.transform.position.y, destination.z) - mainController.CurrentJumper.transform.position;
            Quaternion rotation = Quaternion.LookRotation(direction, Vector3.up);

            mainController.CurrentJumper.PlayAnimation(JumperTokens.SurfingAnimationName);
            // Because pct is the Slerp factor from the current rotation, the turn closes faster as
            // travel goes on and completes at pct 1.
            mainController.CurrentJumper.transform.rotation = Quaternion.Slerp(mainController.CurrentJumper.transform.rotation, rotation, pct);
        }

        protected override void OnComplete()
        {
            mainController.OnTravelPathCompleted(targetCube);
        }
    }
}
