/*
 * A floating platform that works as a push button. When the jumper touches it, the jumper is
 * parented to the button and blocked from jumping. The pressed action runs, the four neighbouring
 * cubes get the PlatformLocked occupant bit, and the press behaviour starts. ReleaseJumper picks a
 * neighbour to return to and jumps the jumper there, and the lock bits are cleared when that jump
 * completes. While a press or release is under way, Update only spins the propeller, and the
 * platform piece never rotates.
 */
using CubeJumper.Scripts.Cube.Behaviours;
using CubeJumper.Scripts.Jumper;
using System;
using System.Linq;
using UnityEngine;

namespace CubeJumper.Scripts.Cube
{
    public class PushButtonPlatformController : RotationPlatformController
    {
        /// <summary>
        /// Invoked on every jumper collision without a null check, so SetPressedAction must be
        /// called before the jumper can land.
        /// </summary>
        private Action pressedAction;
        private bool isPressingOrReleasing;
        private PressButtonBehaviour pressButtonBehaviour;

		/// <summary>
		/// Neighbours are copied once in Awake, in the order BottomLeft, BottomRight, TopLeft,
		/// TopRight. That order is also the fallback search order in ReleaseJumper.
		/// </summary>
		private BaseCube[] returnMoves;
        /// <summary>
        /// Zero is treated as unset: ReleaseJumper throws if it still holds 0.
        /// </summary>
        private int cubeIndexJumpedFrom;

        public GameObject PushButton;

        /// <summary>
        /// Offsets from the platform's position, set in Start. PressedOffset is 0.2 lower than the
        /// button. For a button at y 1.5 above a platform at y 1.0, ButtonOffset.y is 0.5 and
        /// PressedOffset.y is 0.3.
        /// </summary>
        internal Vector3 ButtonOffset;
        internal Vector3 PressedOffset;
        internal JumperMainController Jumper;

        public int CubeIndexJumpedFrom
        {
            get
            {
                return cubeIndexJumpedFrom;
            }

            set
            {
                cubeIndexJumpedFrom = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            returnMoves = new BaseCube[] { BottomLeft, BottomRight, TopLeft, TopRight };
            pressButtonBehaviour = GetComponent<PressButtonBehaviour>();
            JumperCubeType = BaseCube.CubeType.PushButton;
        }

        protected override void Start()
        {
            base.Start();
            Vector3 buttonPosition = PushButton.transform.position;
            ButtonOffset = buttonPosition - transform.position;
            PressedOffset = new Vector3(buttonPosition.x, buttonPosition.y - 0.2f, buttonPosition.z) - transform.position;
        }

        public void SetPressedAction(Action action)
        {
            pressedAction = action;
        }

        /// <summary>
        /// The return cube is chosen in three tiers. First is the cube the jumper came from, if its
        /// occupant is exactly PlatformLocked, meaning nothing else is on it. Next is the first
        /// neighbour in returnMoves order whose occupant is exactly PlatformLocked or 0. Last is
        /// the jumped-from cube whatever occupies it.
        /// </summary>
        public void ReleaseJumper()
        {
            if (pressButtonBehaviour.enabled == true)
            {
                pressButtonBehaviour.ResetPosition();
            }

            // The jumper is unparented before the jump so that it moves in world space, not with
            // the button.
            Jumper.transform.parent = null;
            Jumper.CanJump = true;

            if (CubeIndexJumpedFrom == 0)
            {
                throw new Exception("SOMETHING WENT HORRIBLY WRONG WITH PUSH BUTTON!!!");
            }

            Func<BaseCube, bool> predicate = t => t != null && t.CubeIndex == CubeIndexJumpedFrom && t.Occupant == (int)Constants.CubeOccupantType.PlatformLocked;

            BaseCube targetCube = returnMoves.FirstOrDefault(predicate);
            //IF YOU DIDN'T HAVE THE CORRECT CUBE BELOW YOU, THEN CHECK AGAINST THE OTHER ONES
            if (targetCube == null)
            {
                //Check first for a lock move or unnoccupied cube
                for (int i = 0; i < returnMoves.Length; i++)
                {
                    BaseCube cube = returnMoves[i];

                    if (cube != null)
                    {
                        if (cube.Occupant == (int)Constants.CubeOccupantType.PlatformLocked || cube.Occupant == 0)
                        {
                            targetCube = cube;
                            break;
                        }
                    }
                }

                //If ALL of the targets are occupied, then just jump back to where you came from
                if (targetCube == null)
                {
                    targetCube = returnMoves.FirstOrDefault(t => t != null && t.CubeIndex == CubeIndexJumpedFrom);
                }
            }

            Jumper.TargetIsPlatform = false;
            // Clears the lock bits once the jumper lands.
            Jumper.OnJumpCompleteAction = UnlockReturnMoveCubes;
            Jumper.JumpToNextTarget(targetCube, 1.25f);

            // Lets Update resume the full bob and propeller animation.
            isPressingOrReleasing = false;
        }

        protected override void OnCollisionWithJumper(GameObject jumper)
        {
            isPressingOrReleasing = true;
            Jumper = jumper.GetComponent<JumperMainController>();
            Jumper.transform.parent = PushButton.transform;
            Jumper.CanJump = false;

            pressedAction();

            for (int i = 0; i < returnMoves.Length; i++)
            {
                BaseCube cube = returnMoves[i];
                if (cube != null)
                {
                    // OR adds the lock bit and keeps any jumper or other occupant bits already on
                    // the cube.
                    cube.Occupant |= (int)Constants.CubeOccupantType.PlatformLocked;
                }
            }

            pressButtonBehaviour.StartBehaviour();
        }

        /// <summary>
        /// During a press or release, the base bob is skipped so the platform holds its height
        /// while the propeller keeps spinning at the same 300°/s.
        /// </summary>
        protected override void Update()
        {
            if (isPressingOrReleasing == false)
            {
                base.Update();
            }
            else
            {
                propellerTransform.Rotate(new Vector3(0, 300f * Time.deltaTime, 0));
            }
        }

        /// <summary>
        /// Left empty so the platform piece holding the button stays still.
        /// </summary>
        protected override void RotatePlatformPiece()
        {

        }

        private void UnlockReturnMoveCubes()
        {
            for (int i = 0; i < returnMoves.Length; i++)
            {
                BaseCube cube = returnMoves[i];
                if (cube != null)
                {
                    // XOR clears the lock bit that OnCollisionWithJumper set on each of these
                    // cubes, leaving other occupant bits alone.
                    cube.Occupant ^= (int)Constants.CubeOccupantType.PlatformLocked;
                }
            }
        }
    }
}
