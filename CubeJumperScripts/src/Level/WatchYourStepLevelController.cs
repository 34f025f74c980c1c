/*
 * A level with no rascal and no floating bombers. After the base setup it loads the barrier prefab
 * once and sets up barriers on cubes 0 to 8 of WatchYourStepGroup.
 */
using CubeJumper.Scripts.Cube;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Level
{
    public class WatchYourStepLevelController : LevelController
    {
        public CubeGroup WatchYourStepGroup;

        public override bool IsRascalAllowed
        {
            get { return false; }    
        }
        
        public override void SetLevelDefinition<T>(T level)
        {
            base.SetLevelDefinition(level);
            var barrier = Resources.Load(CubeToken.BarrierName) as GameObject;

            // The fixed count of 9 means WatchYourStepGroup must hold at least nine cubes.
            for (var i = 0; i < 9; i++)
            {
                var cube = WatchYourStepGroup[i];
                SetupBarriers(cube, barrier);
            }
        }

        public override void SpawnFloatingBomber()
        {
            
        }
    }
}
