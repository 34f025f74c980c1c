/*
 * Base for timed moves between cubes that keeps each cube's Occupant bit mask current: the
 * occupant bit is set on the start or target cube when a move begins and removed from the old cube
 * when it completes.
 */
using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts
{
    public abstract class BaseMoveBehavior<T> : TimedBehaviour<T> where T : Component
    {
        public Cube.BaseCube TargetCube;
        public Cube.BaseCube StartCube;
        protected Constants.CubeOccupantType cubeOccupant;
        protected abstract Constants.CubeOccupantType OccupantType { get; }

        public abstract bool CheckIfMoveCanBeMade(Cube.BaseCube targetCube);

        public void OverrideOccupantType(Constants.CubeOccupantType type)
        {
            cubeOccupant = type;
        }

        public void SetStartingCube(Cube.BaseCube startingCube)
        {
            StartCube = startingCube;
            StartCube.Occupant |= (int) OccupantType;
        }

        public void StartMove(Cube.BaseCube startCube, Cube.BaseCube targetCube)
        {           
            StartCube = startCube;
            TargetCube = targetCube;
            TargetCube.Occupant |= (int)OccupantType;
            StartBehaviour();
        }

        protected override void OnComplete()
        {
            // Checking the bit first keeps XOR from setting it on a cube that lacks it; with
            // OccupantType Jumper, a start cube holding Jumper and Electron keeps only Electron.
            if (StartCube != null && (StartCube.Occupant & (int)OccupantType) == (int)OccupantType)
            {
                StartCube.Occupant ^= (int)OccupantType;
            }

            StartCube = TargetCube;

        }


    }
}
