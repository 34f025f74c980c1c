/*
 * A power-up level that builds traveling platforms from its definition, sets the scoring interval
 * to 160 after the base parameters, and unlocks the four-corners achievement whenever achievement
 * progress is updated.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using UnityEngine;

namespace CubeJumper.Scripts.Level
{
    public class UpsidedownPyramidController : PowerUpLevelController
    {   
        public override void SetLevelDefinition<T>(T level)
        {
            base.SetLevelDefinition(level);
            // The definition passed in must be an UpsideDownPyramidLevel, since the as cast gives
            // null for any other type.
            var upsideDownLevel = level as LevelXml.UpsideDownPyramidLevel;
            
            foreach (var travelingPlatform in upsideDownLevel.TravelingPlatforms)
            {
               CreateTravelingPlatform(travelingPlatform); 
            }
        }
        
        protected override void SetPowerUpParameters()
        {
            base.SetPowerUpParameters();
            // Set after base.SetPowerUpParameters so that this value replaces whatever the base
            // assigned.
            ScoringInterval = 160;
        }
        
        public override void UpdateAchievementProgress()
        {
            // Unlocks only when the player is signed in and the achievement is still locked, so
            // repeated calls make no further unlock request.
            if (gameManager.AchievementsService.IsSignedIn &&
                !gameManager.AchievementsService.CheckIfAchievementIsUnlocked(AchievementToken.FourCornersLevel)
            )
            {
                gameManager.AchievementsService.UnlockAchievement(AchievementToken.FourCornersLevel);
            }
        }
    }
}
