/*
 * Tests the power ups on the FallingHelpers training level and in the standard game: what triggers
 * a drop, how an item bounces between cubes, and what the time warp, bomb and firework do once
 * picked up. Item finds the live power up; PickUpThePowerUp steers the jumper onto its target cube
 * every frame until its collider turns off. StartFallingHelpers forces the type of power up
 * dropped and takes away the bomber before play. The last test plays the whole level through all
 * three power ups and back to the menu.
 */
using System.Linq;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.PowerUp;
using CubeJumper.Scripts.PowerUp.TimeWarp;
using CubeJumper.Scripts.States;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CubeJumper.Tests
{
    /// <summary>The power ups, on the example's FallingHelpers and standard scenes.</summary>
    public partial class LevelTests
    {
        private static BasePowerUpItem Item()
        {
            // An item counts only while its collider is on and it has a target cube, so picked-up
            // items are skipped; null when none qualifies.
            return Object.FindObjectsOfType<BasePowerUpItem>().FirstOrDefault(i => i.colliderComponent.enabled && i.TargetCube != null);
        }

        /// <summary>
        /// Runs until a power up bounces, then jumps onto the cube it bounces to until it is picked
        /// up; one removed before that is followed by the next.
        /// </summary>
        private static void PickUpThePowerUp()
        {
            for (int attempt = 0; attempt < 3; attempt++)
            {
                Assert.True(Host.RunUntil(() => Item() != null, 15));
                BasePowerUpItem item = Item();
                Assert.True(Host.RunUntil(() =>
                {
                    // The wait ends when the item is destroyed, which Unity's overloaded equality
                    // reports as null, or when its collider is switched off; only the second is a
                    // pick-up.
                    if (item == null || !item.colliderComponent.enabled) return true;
                    // Jumps only when the jumper is able to and is not already on the target,
                    // since the target changes with each bounce.
                    if (item.TargetCube != null && Manager.Jumper.GetCurrentCube() != item.TargetCube && Manager.Jumper.CanJump)
                    {
                        Manager.Jumper.JumpToNextTarget(item.TargetCube);
                    }
                    return false;
                }, 15));
                // A destroyed item compares equal to null, so a live one here was picked up;
                // otherwise the next attempt waits for another drop.
                if (item != null) return;
            }
            Assert.Fail("no power up was picked up");
        }

        private static FallingHelpersLevelController StartFallingHelpers(PowerUpType type = PowerUpType.None)
        {
            Open("FallingHelpersLevel");
            var level = (FallingHelpersLevelController)Manager.CurrentLevel;
            // The override fixes the type of the power ups the level drops.
            level.OverridePowerUpType = type;
            TakeAwayTheBomber();
            return level;
        }

        [Fact]
        public void AStandardLevelDropsAPowerUpEachScoringInterval()
        {
            StartStandardGame();
            Assert.Null(Item());
            // Adding 250 to the cube score crosses a scoring interval, so an item must drop within
            // 5 seconds and target a scoring cube.
            Manager.CurrentLevel.LevelScore.TotalCubeScore += 250;

            Assert.True(Host.RunUntil(() => Item() != null, 5));
            Assert.Equal(BaseCube.CubeType.ScoringCube, Item().TargetCube.JumperCubeType);
        }

        [Fact]
        public void APowerUpBouncesDownOntoTheJumpersCube()
        {
            StartFallingHelpers(PowerUpType.TimeWarp);
            // Its first bounce is back onto the cube it dropped on; the next goes to the jumper below.
            Assert.True(Host.RunUntil(() => Item() != null, 15));
            BasePowerUpItem item = Item();
            // The jumper moves to the cube below-left of the item's target; the item must follow
            // it there and be picked up while still existing, with that cube as its target.
            var below = (ScoringCube)item.TargetCube.BottomLeft;
            JumpTo(below);
            Assert.True(Host.RunUntil(() => item == null || !item.colliderComponent.enabled, 8));
            Assert.True(item != null);
            Assert.Same(below, item.TargetCube);
        }

        [Fact]
        public void ATimeWarpSlowsTheGameThroughAPauseAndGivesBackTheLevelsSpeed()
        {
            StartFallingHelpers(PowerUpType.TimeWarp);
            PickUpThePowerUp();
            // The warp must bring the time scale below 0.21 within 4 seconds, and pausing then
            // resuming must not restore full speed.
            Assert.True(Host.RunUntil(() => Time.timeScale < 0.21f, 4));

            session.Run("click PauseButton");
            session.Run("click PlayButton");
            Assert.True(Time.timeScale < 0.21f);
            // The level speeds up meanwhile: from its own speed, not the slowed one.
            Manager.IncrementTimeScaleDifficulty();
            // From a base of 1, one difficulty step gives 1.03, which becomes the real time scale
            // once the warp controller is gone.
            Assert.Equal(1.03f, Manager.CurrentTimeScale, 3);

            Assert.True(Host.RunUntil(() => Object.FindObjectOfType<TimeWarpController>() == null, 15));
            Assert.Equal(1.03f, Time.timeScale, 3);
            Assert.Equal("1/3 POWER UPS USED", Text("ProgressText"));
        }

        [Fact]
        public void ABombExplodesTheEnemiesCountsThemAndShakesTheCamera()
        {
            Open("FallingHelpersLevel");
            ((PowerUpLevelController)Manager.CurrentLevel).OverridePowerUpType = PowerUpType.Bomb;
            // Waits for pills to appear before the pickup, so the blast has enemies to count.
            Assert.True(Host.RunUntil(() => Pills().Length > 0, 20));
            PickUpThePowerUp();
            var shake = Object.FindObjectOfType<CubeJumper.Scripts.CameraEffects.CameraShakeBahaviour>();
            // The shake's origin is read before any explosion, to check later that it has not
            // drifted.
            Vector3 origin = shake.origin;

            Assert.True(Host.RunUntil(() => Object.FindObjectOfType<CubeJumper.Scripts.FloatingBomber.FloatingBomberMainController>() == null, 3));
            Assert.Empty(Pills());
            var score = Manager.CurrentLevel.LevelScore;
            Assert.Equal(1, score.BomberExplodeCount);
            Assert.True(score.PillExplodeCount >= 1);
            // The bomber is worth 25 and each pill 5, so with 3 pills the enemy score is 25 + 15 =
            // 40.
            Assert.Equal(25 + 5 * score.PillExplodeCount, score.GetEnemyExplodeScore());
            // Each explosion shakes the camera again, always around where it was.
            Assert.True(Host.RunUntil(() => !shake.enabled, 3));
            Assert.Equal(origin, shake.origin);
        }

        [Fact]
        public void FireworksLandOnTheCubesAndCompleteThem()
        {
            StartFallingHelpers(PowerUpType.Firework);
            // The count before the pickup is the baseline; at least four more cubes must be
            // completed within 15 seconds, with the firework as the last contact source.
            int completed = Manager.CurrentLevel.CompletedCubeCount;
            PickUpThePowerUp();

            // A candle that reaches a cube explodes on it.
            Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<CubeJumper.Scripts.PowerUp.FireWorks.RomanCandle.RomanCandleFlightBehaviour>().Any(c => c.explode.isPlaying), 10));
            Assert.True(Host.RunUntil(() => Manager.CurrentLevel.CompletedCubeCount >= completed + 4, 15));
            Assert.Equal(CubeContactSource.FireWork, Manager.LastCubeContactSource);
        }

        [Fact]
        public void FallingHelpersUsesEachPowerUpThenReturnsToTheMenu()
        {
            // With nine levels done, level 10 opens FallingHelpers; each of the first two pickups
            // adds one to the progress text.
            OpenMenu(9);
            session.Run("click TrainingButton");
            session.Run("click TrainingLevel10");
            Play();
            TakeAwayTheBomber();
            PickUpThePowerUp();
            Assert.True(Host.RunUntil(() => Text("ProgressText") == "1/3 POWER UPS USED", 15));
            PickUpThePowerUp();
            Assert.Equal("2/3 POWER UPS USED", Text("ProgressText"));

            // The firework undoes the group's progress first: its completed cubes no longer count.
            Assert.True(Host.RunUntil(() => Item() != null, 15));
            // A second after the third item appears, the completed count must already equal the
            // active group's completed cubes.
            Host.RunSeconds(1);
            Assert.Equal(Manager.ActiveGroup.Cubes.Count(c => c.IsCubeComplete), Manager.CurrentLevel.CompletedCubeCount);
            PickUpThePowerUp();
            Assert.True(Host.RunUntil(() => Manager.CurrentMonoState is CompleteLevelState, 15));
            Assert.Equal(Manager.ActiveGroup.Cubes.Count(c => c.IsCubeComplete), Manager.CurrentLevel.CompletedCubeCount);

            // As the last training level, its intermission offers Main Menu; going back sets the
            // count to 10 and the all-training achievement to 100 on the local platform.
            Assert.True(Host.RunUntil(() => GameObject.Find("Intermission") != null, 8));
            Assert.Equal("Main Menu", Text("NextButtonText"));
            session.Run("click NextButton");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal(10, Manager.TrainingLevelsCompleted);
            Assert.Equal(100, ((UnityEngine.SocialPlatforms.LocalPlatform)Social.Active).Progress("ACHIEVEMENT_ID_ALL_TRAINING_LEVELS"));
        }
    }
}
