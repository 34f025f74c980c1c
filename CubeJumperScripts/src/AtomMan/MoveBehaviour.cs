/*
 * Moves the electrons for one hop of the atom: OnStartBehaviour records each electron's start and
 * a random raised midpoint relative to the atom, TimedUpdate moves them along a three-point Bezier
 * to a point above the target cube, and OnComplete puts them in orbit around the target.
 * CurrentCube is not changed here; OrbitExpandBehaviour swaps it in when the orbit finishes
 * expanding.
 */
using CubeJumper.Scripts.Cube;
using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Curves;
using UnityEngine;

namespace CubeJumper.Scripts.AtomMan
{
    internal class MoveBehaviour : TimedBehaviour<AtomManMainController>
    {
        public ScoringCube CurrentCube { get; set; }
        public ScoringCube TargetCube { get; set; }
        private Vector3 targetOffset;

        protected override void TimedUpdate(float pct)
        {
            // Losing the target mid-hop switches the behaviour off with the electrons wherever
            // they are.
            if (TargetCube == null)
            {
                enabled = false;
                return;
            }


            for (int i = 0; i < mainController.Electrons.Length; i++)
            {
                Electron electron = mainController.Electrons[i];

                // Start and mid points follow the atom's position and the end follows the target
                // cube through targetOffset, so the path stays attached if either moves.
                electron.transform.position = Curve.Bezier(
                    electron.StartingPoint + transform.position,
                    electron.MidPoint + transform.position,
                    TargetCube.transform.position + targetOffset,
                    pct);
            }
        }

        protected override void OnComplete()
        {
            mainController.SetupElectrons(TargetCube);
            mainController.orbitBehaviour.enabled = true;
            mainController.orbitExpandBehaviour.enabled = true;

            for (int i = 0; i < mainController.Electrons.Length; i++)
            {
                Electron electron = mainController.Electrons[i];
                electron.BoxCollider.enabled = true;
                electron.transform.parent = TargetCube.transform;
            }

            transform.parent = TargetCube.transform;
        }

        protected override void OnStartBehaviour()
        {
            // Offset from the cube's origin to 0.5 above its ActiveTarget, reused each frame so
            // the endpoint moves with the cube.
            targetOffset = TargetCube.ActiveTarget.transform.position + Vector3.up * 0.5f - TargetCube.transform.position;

            mainController.orbitBehaviour.enabled = false;
            transform.parent = CurrentCube.transform;

            for (int i = 0; i < mainController.Electrons.Length; i++)
            {
                Electron electron = mainController.Electrons[i];
                electron.StartingPoint = electron.transform.position - transform.position;
                electron.MidPoint = Vector3.zero;
                electron.BoxCollider.enabled = false;

                // Integer Random.Range excludes its upper bound: the midpoint rises 5 to 7 units
                // and shifts -5 to 4 on x and z.
                electron.MidPoint.y += Random.Range(5, 8);
                electron.MidPoint.x += Random.Range(-5, 5);
                electron.MidPoint.z += Random.Range(-5, 5);
            }

            SetTargetCubeOccupant();
        }

        public void SetTargetCubeOccupant()
        {
            if (TargetCube)
            {
                TargetCube.Occupant |= (int)(Constants.CubeOccupantType.Electron);
            }
        }

        public void SetCurrentCubeOccupant()
        {
            if (CurrentCube != null)
            {
                // XOR toggles the electron bit, clearing it when Spawn or SetTargetCubeOccupant
                // set it.
                CurrentCube.Occupant ^= (int)(Constants.CubeOccupantType.Electron);
            }
        }
    }
}
