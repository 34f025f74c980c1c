/*
 * Plays the platform training levels from the menu with scripted taps and waits, checking after
 * each move where the jumper stands, the progress text and the current state. StartTrainingLevel
 * opens the menu with a given number of training levels done, picks the level and starts play, so
 * that count decides which levels are open and whether finishing unlocks the main game.
 * session.Run takes text commands: tap with a two-letter code, wait with seconds, click with a
 * button name. JumperPlace joins the group name and cube name, so each check pins down both.
 */
using CubeJumper.Scripts.States;
using UnityEngine;
using Xunit;

namespace CubeJumper.Tests
{
    /// <summary>The training levels with platforms, played from the menu on the example's scenes.</summary>
    public partial class LevelTests
    {
        private void StartTrainingLevel(int trainingLevelsDone, int level)
        {
            OpenMenu(trainingLevelsDone);
            session.Run("click TrainingButton");
            session.Run("click TrainingLevel" + level);
            Play();
        }

        private string JumperPlace() { return Manager.Jumper.GetCurrentCube().Group.name + "/" + JumperCube(); }

        [Fact]
        public void LeapOfFaithTwoSpringboardJumpsUnlockTheMainGame()
        {
            // With two levels done, finishing level 3 is what unlocks the main game.
            StartTrainingLevel(2, 3);
            session.Run("tap BR");
            session.Run("wait 2");
            Assert.Equal("Group2/Cube.15", JumperPlace());
            Assert.Equal("1/2 SPRINGBOARD JUMPS", Text("ProgressText"));

            session.Run("tap TL");
            session.Run("wait 3");
            Assert.Equal("Group1/Cube.0", JumperPlace());
            Assert.Equal("2/2 SPRINGBOARD JUMPS", Text("ProgressText"));
            // After the second jump the game slows to a 0.05 time scale and stays in MainGameState
            // until OkButton is clicked; only then does it reach CompleteLevelState, with the
            // count raised to 3.
            Assert.Equal(0.05f, Time.timeScale);
            Assert.IsType<MainGameState>(Manager.CurrentMonoState);

            session.Run("click OkButton");
            Assert.IsType<CompleteLevelState>(Manager.CurrentMonoState);
            Assert.Equal(3, Manager.TrainingLevelsCompleted);
        }

        [Fact]
        public void LeapOfFaithCompletesDirectlyOnceTheMainGameIsUnlocked()
        {
            // With three levels done there is nothing to unlock, so the level completes at once
            // and no OkButton is shown.
            StartTrainingLevel(3, 3);
            foreach (var step in new[] { "tap BR", "wait 2", "tap TL", "wait 3" }) session.Run(step);

            Assert.IsType<CompleteLevelState>(Manager.CurrentMonoState);
            Assert.Null(GameObject.Find("OkButton"));
        }

        [Fact]
        public void FallingOffAnUnguardedSideEndsTheTrainingGame()
        {
            StartTrainingLevel(2, 3);
            // From Group2/Cube.15, tapping BL leaves the platform where nothing stops the fall,
            // and GameOverState must follow within five seconds.
            foreach (var step in new[] { "tap BR", "wait 2", "tap BL" }) session.Run(step);

            Assert.True(Host.RunUntil(() => Manager.CurrentMonoState is GameOverState, 5));
        }

        [Fact]
        public void SurfTheGapTwoTripsOnTheTravelingPlatformCompleteTheLevel()
        {
            // Three BL taps put the jumper on the travelling platform, which carries it to Group2
            // within 3 seconds; the ride back after TR is the second trip.
            StartTrainingLevel(3, 4);
            foreach (var tap in new[] { "BL", "BL", "BL" }) session.Run("tap " + tap);
            Assert.Equal("TravelingPlatform(Clone)", JumperCube());
            session.Run("wait 3");
            Assert.Equal("Group2/Cube.0", JumperPlace());
            Assert.Equal("1/2 TRIPS MADE", Text("ProgressText"));

            session.Run("tap TR");
            session.Run("wait 3");
            Assert.Equal("Group1/Cube.2", JumperPlace());
            Assert.IsType<CompleteLevelState>(Manager.CurrentMonoState);
        }

        [Fact]
        public void ThatButtonDoesStuffTheWheelConnectsTheSpringboardToEachGroup()
        {
            // With five levels done, level 6 is open; these taps reach the first wheel group,
            // counted as the second of three groups.
            StartTrainingLevel(5, 6);
            foreach (var tap in new[] { "TL", "TL", "TL", "BL", "BL", "BL", "TL" }) session.Run("tap " + tap);
            session.Run("wait 2");
            Assert.Equal("WheelGroup0/Cube.0", JumperPlace());
            Assert.Equal("2/3 GROUPS REACHED", Text("ProgressText"));

            // Landing on PushButtonPlatform starts the wheel: within 1.5 seconds the camera moves
            // more than 5 units, and 6 seconds later the wheel has turned 180 degrees, within 1,
            // with the jumper on Group1/Cube.12.
            foreach (var step in new[] { "tap BR", "wait 2", "tap TR", "tap TR", "tap TR", "tap TL" }) session.Run(step);
            Assert.Equal("PushButtonPlatform", JumperCube());
            Transform camera = Camera.main.transform;
            Vector3 before = camera.position;
            session.Run("wait 1.5");
            Assert.True(Vector3.Distance(before, camera.position) > 5, "the camera pans out to the wheel");
            session.Run("wait 6");
            Assert.Equal(180f, Quaternion.Angle(Quaternion.identity, GameObject.Find("RotationWheel").transform.localRotation), 1);
            Assert.Equal("Group1/Cube.12", JumperPlace());

            // Four more taps reach the second wheel group, the third group, which completes the
            // level.
            foreach (var tap in new[] { "BL", "BL", "BL", "TL" }) session.Run("tap " + tap);
            session.Run("wait 3");
            Assert.Equal("WheelGroup1/Cube.0", JumperPlace());
            Assert.Equal("3/3 GROUPS REACHED", Text("ProgressText"));
            Assert.IsType<CompleteLevelState>(Manager.CurrentMonoState);
        }
    }
}
