/*
 * A level won by riding traveling platforms twice. SetLevelDefinition creates every platform from
 * the level definition at speed 12 and counts a trip each time one releases the jumper.
 * UpdateLevelProgress shows the count and, at two trips, switches to CompleteLevelState. Rascals
 * and the floating bomber are disabled.
 */
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Cube.Behaviours;
using CubeJumper.Scripts.LevelXml;
using CubeJumper.Scripts.States;
using DormeNix.Common.GameManager;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Level
{
    public class SurfTheGapLevelController : LevelController
    {
        private int surfingTripsCompleted;
        public override bool IsRascalAllowed
        {
            get
            {
                return false;
            }
        }

        public override void SetLevelDefinition<T>(T level)
        {
            this.surfingTripsCompleted = 0;
            base.SetLevelDefinition(level);
            var surfTheGapLevel = level as CubeJumper.Scripts.LevelXml.SurfTheGapLevel;

            foreach (var item in surfTheGapLevel.TravelingPlatforms)
            {
                //create traveling platform
                var travelingPlat = this.CreateTravelingPlatform(item);
                travelingPlat.gameObject.GetComponent<TravelingPlatformTravelBehaviour>().Speed = 12f;
                // Only increments the counter; the HUD and completion check update when
                // UpdateLevelProgress runs.
                travelingPlat.ReleaseJumperAction = () => { this.surfingTripsCompleted++; };
            }

            this.UpdateLevelProgress();
        }

        public override void SpawnFloatingBomber()
        {
        }

        public override bool CheckIfGoalIsComplete()
        {
            return this.surfingTripsCompleted >= 2;
        }

        public override void UpdateLevelProgress()
        {
            string levelHudMessage = string.Format(UITokens.SurfTheGapProgressFormat, surfingTripsCompleted);
            GameManagerController<CubeJumperGameManager>.Instance.LevelHud.UpdateProgress(levelHudMessage);
            // isLevelComplete ensures CompleteLevelState is entered once, even if progress updates
            // repeat after the goal is met.
            if (this.CheckIfGoalIsComplete() && !isLevelComplete)
            {
                isLevelComplete = true;
                GameManagerController<CubeJumperGameManager>.Instance.SetMonoState<CompleteLevelState>();
            }
        }
    }
}
