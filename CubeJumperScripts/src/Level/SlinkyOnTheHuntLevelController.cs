/*
 * A timed survival variant whose countdown begins only when a slinky spawns: SetAndStartTimer is
 * emptied and OnSlinkySpawn calls the base version instead. Rascals are disallowed and the bomber
 * fires every 2 seconds.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Jumper;
using CubeJumper.Scripts.LevelXml;
using CubeJumper.Scripts.States;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.Level
{
    public class SlinkyOnTheHuntLevelController : TimedSurvivalTrainingLevelController
    {
        public override bool IsRascalAllowed
        {
            get
            {
                return false;
            }
        }

        public override void SetAndStartTimer()
        {
        }

        public override void ReStartTimer()
        {
            // Reactivates the level and clears the progress text without starting the countdown.
            this.IsLevelActive = true;
            this.gameManager.LevelHud.UpdateProgress(string.Empty);
        }

        public override void OnSlinkySpawn()
        {
            base.SetAndStartTimer();
        }

        protected override float CalculateBomberShotInterval()
        {
            return 2f;
        }
    }
}
