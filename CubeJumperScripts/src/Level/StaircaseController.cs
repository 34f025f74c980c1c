/*
 * Staircase level: after the shared power-up setup it builds the traveling and springboard
 * platforms listed in the level definition. It also shortens the power-up interval and unlocks the
 * staircase achievement when progress is reported.
 */
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Cube.Behaviours;
using CubeJumper.Scripts.Jumper;
using CubeJumper.Scripts.LevelXml;
using CubeJumper.Scripts.PowerUp.BombPowerUp;
using CubeJumper.Scripts.PowerUp.FireWorks;
using CubeJumper.Scripts.PowerUp.TimeWarp;
using CubeJumper.Scripts.UI;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Level
{
    public class StaircaseController : PowerUpLevelController
    {
        public override void SetLevelDefinition<T>(T level)
        {
            // The base calls the virtual SetPowerUpParameters, so the override below applies the
            // 180 interval during this call.
            base.SetLevelDefinition(level);
            // The level must be a StaircaseLevel; any other type makes the cast null.
            var staircaseLevel = level as CubeJumper.Scripts.LevelXml.StaircaseLevel;
            foreach (var item in staircaseLevel.RotationPlatforms)
            {
                // Dispatches on the runtime type name. Types other than these two are ignored.
                switch (item.GetType().Name)
                {
                    case "TravelingPlatformSetup":
                        this.CreateTravelingPlatform(item as TravelingPlatformSetup);
                        break;
                    case "SpringboardPlatformSetup":
                        this.CreateSpringboardPlatform(item as SpringboardPlatformSetup);
                        break;
                }
            }
        }

        protected override void SetPowerUpParameters()
        {
            // The base runs first, so this value replaces its 250 while keeping its thresholds and
            // offset reset.
            base.SetPowerUpParameters();
            // Power-ups come more often here: every 180 points instead of 250.
            this.ScoringInterval = 180;
        }

        public override void UpdateAchievementProgress()
        {
            // The unlock check keeps the achievement from being unlocked again on later progress
            // updates.
            if (gameManager.AchievementsService.IsSignedIn && !gameManager.AchievementsService.CheckIfAchievementIsUnlocked(AchievementToken.StaircaseLevel))
            {
                this.gameManager.AchievementsService.UnlockAchievement(AchievementToken.StaircaseLevel);
            }
        }
    }
}
