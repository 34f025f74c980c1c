/*
 * A cube in the never-ending group that reacts to the black hole's trigger colliders, matched by
 * collider name. Entering the outer horizon turns on its shake. Entering the inner horizon
 * replaces it with a void cube in the group, rips it away and calls in the traveling platform. A
 * jumper landing on the last incomplete cube also calls in the platform. Ripping away happens once
 * per cube: it bumps the group's destroyed count, can knock the jumper off, hands the cube to its
 * event-horizon behaviour and rips away any barriers on its four sides.
 */
using CubeJumper.Scripts.Cube.Behaviours;
using DormeNix.Common.GameManager;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Cube
{
    public class NeverEndingScoringCube : ScoringCube
    {
        private ErgoSphereShakeBehaviour ergoSphereBehaviour;
        private CubeEventHorizonBehaviour eventHorizonBehaviour;
        private NeverEndingCubeGroup neverEndingGroup;

        /// <summary>
        /// Latch read by RipAwayIntoEventHorizon and by the group's CollapseRestOfGroup, so a cube
        /// is ripped once whichever path reaches it first.
        /// </summary>
        internal bool HasBeenRippedAway;
        /// <summary>
        /// Captured in Awake; the group's SetOriginalPositions can refresh it.
        /// </summary>
        internal Vector3 OriginalPosition;

        /// <summary>
        /// True from the outer-horizon trigger until the cube is ripped away, which disables the
        /// shake.
        /// </summary>
        public bool IsShaking
        {
            get { return ergoSphereBehaviour.enabled; }
        }

        protected override void Awake()
        {
			base.Awake();
			
			ergoSphereBehaviour = GetComponent<ErgoSphereShakeBehaviour>();
            eventHorizonBehaviour = GetComponent<CubeEventHorizonBehaviour>();
            JumperCubeType = CubeType.NeverEnding;

            OriginalPosition = transform.position;
            // base.Awake runs first so that Group is available here. This is null if the group is
            // not a NeverEndingCubeGroup.
            neverEndingGroup = Group as NeverEndingCubeGroup;
        }

        public void OnTriggerEnter(Collider collider)
        {
            switch (collider.name)
            {
                case BlackholeToken.OuterEventHorizonName:
                    if (ergoSphereBehaviour != null)
                    {
                        ergoSphereBehaviour.enabled = true;
                    }
                    break;
                case BlackholeToken.InnerEventHorizonName:
                    // Order matters: the void cube is linked in before the rip-away, and the
                    // platform call-in is latched by the group, so repeated entries do not start
                    // it again.
                    if (eventHorizonBehaviour != null)
                    {
                        neverEndingGroup.ReplaceWithVoidCubeAndRemap(this);
                        RipAwayIntoEventHorizon();
                        neverEndingGroup.CallinTravelingPlatform();
                    }
                    break;
            }
        }

        public override void OnJumperContact()
        {
            base.OnJumperContact();

            // Scans every cube in the group and stops at the first incomplete one. The platform is
            // called in only when all cubes report complete.
            bool isComplete = true;
            for (int i = 0; i < neverEndingGroup.Count; i++)
            {
                NeverEndingScoringCube scoringCube = neverEndingGroup.GetNeverEndingCube(i);
                if (scoringCube.IsCubeComplete == false)
                {
                    isComplete = false;
                    break;
                }
            }

            if (isComplete == true)
            {
                neverEndingGroup.CallinTravelingPlatform();
            }
        }

        internal void RipAwayIntoEventHorizon()
        {
            if (HasBeenRippedAway == true)
            {
                return;
            }
            HasBeenRippedAway = true;
            // Incrementing through the group's property also lowers its shaking count and
            // therefore the rumble volume.
            neverEndingGroup.DestroyedCubeCount++;
            // Occupant is a bit mask, so the Jumper bit is tested on its own. Clearing CanJump
            // both knocks the jumper off and stops a second rip-away from repeating the fall
            // animation, sound (jumper audio source 5) and event-horizon handoff.
            if ((Occupant & (int)Constants.CubeOccupantType.Jumper) == (int)Constants.CubeOccupantType.Jumper && GameManagerController<CubeJumperGameManager>.Instance.Jumper.CanJump == true)
            {
                GameManagerController<CubeJumperGameManager>.Instance.Jumper.CanJump = false;
                GameManagerController<CubeJumperGameManager>.Instance.Jumper.AnimationController.Play(JumperTokens.FallingBackwardAnimationName);
                var audioSource = GameManagerController<CubeJumperGameManager>.Instance.Jumper.AudioSources[5];
                GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(audioSource, 1f);

                GameManagerController<CubeJumperGameManager>.Instance.Jumper.ActivateEventHorizonBehaviour();
            }

            // Shaking stops and the event-horizon behaviour takes over the cube's motion.
            ergoSphereBehaviour.enabled = false;
            eventHorizonBehaviour.enabled = true;
            neverEndingGroup.PlayCubeRippedAwayAudio();

            // Barriers on all four sides go with the cube; unset sides are skipped by the helper.
            CheckForBarrierToRipAway(TopRightBarrier);
            CheckForBarrierToRipAway(TopLeftBarrier);
            CheckForBarrierToRipAway(BottomRightBarrier);
            CheckForBarrierToRipAway(BottomLeftBarrier);
        }

        private void CheckForBarrierToRipAway(CubeBarrierMainController barrier)
        {
            if (barrier != null)
            {
                barrier.RipAwayIntoEventHorizon();
            }
        }
    }
}
