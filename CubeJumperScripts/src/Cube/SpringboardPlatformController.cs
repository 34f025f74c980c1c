/*
 * Catches the jumper and launches it onward. A collision turns off the board's collider, freezes
 * the jumper's rigidbody and jumping, and starts SpringboardBehaviour. ReleaseJumper later
 * restores physics, sends the jumper to a target cube in a group other than the active one, turns
 * the collider back on and invokes ReleasedJumperAction. Jumper and jumpersBody carry the caught
 * jumper between those two steps.
 */
using System;
using System.Linq;
using CubeJumper.Scripts.Cube.Behaviours;
using CubeJumper.Scripts.Jumper;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.Cube
{
    public class SpringboardPlatformController : RotationPlatformController
    {
        private SpringboardBehaviour springBehaviour;
        private Rigidbody jumpersBody;

        public System.Collections.Generic.List<BaseCube> TargetCubes;
        public Transform TopBoard;
        public Transform Spring;
        public Action ReleasedJumperAction;
        internal BoxCollider BoxCollider;
        internal JumperMainController Jumper;

        protected override void Awake()
        {
            this.springBehaviour = GetComponent<SpringboardBehaviour>();
            this.BoxCollider = GetComponent<BoxCollider>();
            this.JumperCubeType = CubeType.SpringBoard;
        }

        /// <summary>
        /// Expects at least three materials; slot 0 keeps its colour.
        /// </summary>
        protected override void SetPropellerColors(Material[] materials)
        {
            materials[1].color = new Color(0.686f, 0.013f, 0.035f);
            materials[2].color = new Color(0.035f, 0.035f, 0.035f);
        }

        protected override void OnCollisionWithJumper(GameObject jumper)
        {
            // No more collisions reach this board until ReleaseJumper turns the collider back on.
            this.BoxCollider.enabled = false;

            this.Jumper = jumper.GetComponent<JumperMainController>();
            this.jumpersBody = jumper.GetComponent<Rigidbody>();

            this.Jumper.CanJump = false;
            this.jumpersBody.useGravity = false;
            // A kinematic body with no gravity is not moved by physics, so the jumper stays
            // wherever the spring behaviour puts it.
            this.jumpersBody.isKinematic = true;

            this.springBehaviour.StartBehaviour();
        }

        /// <summary>
        /// Empty override: nothing rotates on a springboard.
        /// </summary>
        protected override void RotatePlatformPiece()
        {
        }

        internal void ReleaseJumper()
        {
            if (Jumper != null)
            {
                // Picks the first target outside the active group, which is the side the jumper
                // did not come from. TargetCubes needs at least one such cube; otherwise cube is
                // null.
                var cube = TargetCubes.FirstOrDefault(t => t.Group.name != GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.name);

                GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup = cube.Group;
                this.jumpersBody.useGravity = true;
                this.jumpersBody.isKinematic = false;

                this.Jumper.CanJump = true;
                this.Jumper.CanBeKilled = true;
                this.Jumper.JumpToNextTarget(cube, 1.25f);
                this.Jumper.TargetIsPlatform = false;
            }

            // Runs even when no jumper was caught, so the board is always ready again afterwards.
            this.BoxCollider.enabled = true;
            if (ReleasedJumperAction != null)
            {
                ReleasedJumperAction();
            }
        }
    }
}
