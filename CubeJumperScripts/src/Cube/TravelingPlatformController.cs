/*
 * Carries the jumper between positions along configured paths. AddDestinations stores the paths,
 * optionally moves the platform to the first path's source, and points the listed neighbour slot
 * of each source and target cube at this platform. When a jumper that is not falling collides, the
 * platform picks the path starting at its current x/z position and starts the travel behaviour.
 * OnTravelPathCompleted, given the destination cube, has the stored jumper jump to it and invokes
 * ReleaseJumperAction.
 */
using System.Collections.Generic;
using System.Linq;
using CubeJumper.Scripts.Cube.Behaviours;
using CubeJumper.Scripts.Jumper;
using CubeJumper.Scripts.LevelXml;
using DormeNix.Common.GameManager;
using CubeJumper.Scripts.Constants;
using UnityEngine;
using System;

namespace CubeJumper.Scripts.Cube
{
    public class TravelingPlatformController : RotationPlatformController
    {
        private List<TravelingPlatformPath> paths;
        private TravelingPlatformTravelBehaviour travelBehaviour;

        internal AudioSource AudioSource;
        internal JumperMainController CurrentJumper;

        public TravelingPlatformPath CurrentPath;
        public Action ReleaseJumperAction;

        public TravelingPlatformController()
        {
            // Starts empty, so paths is never null before AddDestinations.
            this.paths = new List<TravelingPlatformPath>();
        }

        protected override void Start()
        {
            base.Start();
            this.AudioSource = GetComponent<AudioSource>();
            this.travelBehaviour = GetComponent<TravelingPlatformTravelBehaviour>();
            // ScoringCube only notifies this platform once JumperCubeType is TravelingPlatform,
            // which this Start sets.
            this.JumperCubeType = CubeType.TravelingPlatform;
        }

        public void AddDestinations(List<TravelingPlatformPath> paths, bool setPosition = true)
        {
            // The caller's list is kept, not copied. With setPosition the list must not be empty,
            // because element 0 is read.
            this.paths = paths;

            if (setPosition)
            {
                this.transform.position = this.paths[0].Source.Position;
            }

            // The group lookup in ChangeMapping searches the groups current at the time of this
            // call.
            var cubeGroups = GameManagerController<CubeJumperGameManager>.Instance.GetCurrentCubeGroups();

            foreach (var path in this.paths)
            {
                foreach (var target in path.Source.Targets)
                {
                    // The cubes at both ends of every path point one neighbour slot at this
                    // platform, so a jump from either end can land on it.
                    ChangeMapping(cubeGroups, target);
                }

                foreach (var target in path.Target.Targets)
                {
                    ChangeMapping(cubeGroups, target);
                }
            }
        }

        protected override void OnCollisionWithJumper(GameObject jumper)
        {
            // A jumper falling after a void jump (into the black hole's pull in NeverEnding) is not carried.
            if (jumper.GetComponent<JumperMainController>().IsFalling)
            {
                return;
            }

            // Matching ignores y, so the platform's height does not matter; the first path whose
            // source x and z equal the current position wins. If none matches, CurrentPath is
            // null.
            this.CurrentPath = this.paths.FirstOrDefault(p => this.CompareVector3ByXandZ(p.Source.Position, this.transform.position));
            this.CurrentJumper = jumper.GetComponent<JumperMainController>();
            this.CurrentJumper.TargetIsPlatform = false;
            this.travelBehaviour.StartBehaviour();
        }

        internal virtual void OnTravelPathCompleted(BaseCube targetCube)
        {
            this.ChangeOscilationTarget();
            // CurrentJumper is the one stored by the collision that started this travel.
            this.CurrentJumper.JumpToNextTarget(targetCube, 1.25f);
            
            if (ReleaseJumperAction != null)
            {
                ReleaseJumperAction();
            }
        }

        private void ChangeMapping(List<CubeGroup> groups, PlatformCubeTarget cubeTarget)
        {
            // cubeTarget.Group must name one of the groups, otherwise group is null; CubeIndex
            // then selects the cube inside it.
            var group = groups.FirstOrDefault(g => g.name == cubeTarget.Group);
            var cube = group[cubeTarget.CubeIndex];

            // Only the slot named by Mapping is overwritten; any other MappingType value leaves
            // the cube unchanged.
            switch (cubeTarget.Mapping)
            {
                case MappingType.BottomLeft:
                    cube.BottomLeft = this;
                    break;
                case MappingType.BottomRight:
                    cube.BottomRight = this;
                    break;
                case MappingType.TopLeft:
                    cube.TopLeft = this;
                    break;
                case MappingType.TopRight:
                    cube.TopRight = this;
                    break;
            }
        }

        private bool CompareVector3ByXandZ(Vector3 first, Vector3 second)
        {
            // Exact float equality, so a position that is even slightly off matches no path.
            return first.x == second.x && first.z == second.z;
        }
    }
}
