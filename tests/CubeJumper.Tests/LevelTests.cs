/*
 * Runs scenes end to end, driving them through Session commands and host stepping. The commands
 * are "click" plus an object name, "tap" plus a direction, and "wait" plus seconds. Tests reach
 * the game either by opening a level scene directly or through the menu, after writing a save file
 * into the test's temporary folder. They then read UI Text by object name, the jumper's cube name
 * and the manager's state. Many tests drive the game into loss, pause or an ad prompt, and check
 * the UI text, scene, lives and saved progress.
 */
using System.IO;
using System.Linq;
using CubeJumper.Example;
using CubeJumper.Scripts;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.States;
using DormeNix.Common.GameManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace CubeJumper.Tests
{
    public partial class LevelTests : EngineTest
    {
        /// <summary>
        /// Session output goes to TextWriter.Null, so commands run silently.
        /// </summary>
        private readonly Session session = new Session(TextWriter.Null);

        /// <summary>
        /// The manager singleton is looked up on every use rather than kept in a field.
        /// </summary>
        private static CubeJumperGameManager Manager { get { return GameManagerController<CubeJumperGameManager>.Instance; } }

        /// <summary>
        /// GameObject.Find returns null when no object has the name, and then GetComponent throws.
        /// </summary>
        private static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

        private static string JumperCube() { return Manager.Jumper.GetCurrentCube().name; }

        /// <summary>Runs until the jumper has landed and can be played.</summary>
        private static void Play()
        {
            // Three conditions must hold together within 10: the main game state, a landed jumper
            // and a live one. The host must also have recorded no exceptions by then.
            Assert.True(Host.RunUntil(() => Manager.CurrentMonoState is MainGameState && Manager.Jumper.HasLandedOnFirstCube && !Manager.Jumper.dead, 10));
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>A level scene opened on its own, as the editor's play button does: Debug launch, 3 lives.</summary>
        private static void Open(string scene)
        {
            // Scenes are registered before the load. One step lets the scene start before Play
            // waits for the jumper.
            Scenes.Register();
            Host.LoadScene(scene);
            Host.Step();
            Play();
        }

        [Fact]
        public void TapAndMoveFromTheMenuToTheNextTrainingLevel()
        {
            Scenes.Register();
            Host.LoadScene("MainMenu");
            // Two frames let the menu start before its buttons are clicked.
            Host.Step(2);
            session.Run("click TrainingButton");
            session.Run("click TrainingLevel1");
            Assert.Equal("TAP AND MOVE", Text("CameraPanTitle"));
            Play();
            // The level's spawn point is straight above the first cube.
            Assert.Equal("Cube.0", JumperCube());
            Assert.Equal("1/9 COMPLETED", Text("ProgressText"));

            // Each indicator click is followed by a one-second wait, so one jump ends before the
            // next indicator is clicked.
            foreach (var step in new[] { "click TapIndicator1", "wait 1", "click TapIndicator2", "wait 1", "click TapIndicator3", "wait 1", "click TapIndicator4", "wait 1" })
            {
                session.Run(step);
            }
            Assert.Equal("Cube.4", JumperCube());
            // Colours are compared as Color32 bytes, so float rounding cannot make them differ.
            Assert.Equal(new Color32(0xC9, 0xD1, 0xD3, 0xFF), (Color32)GameObject.Find("Cube.3").GetComponent<ScoringCube>().TopColor);
            Assert.Equal(new Color32(0x00, 0xA8, 0xE8, 0xFF), (Color32)GameObject.Find("Cube.4").GetComponent<ScoringCube>().TopColor);
            // The seven taps visit the remaining cubes, which brings the count to 9/9.
            foreach (var tap in new[] { "TR", "TL", "BL", "BL", "BR", "BR", "TR" }) session.Run("tap " + tap);

            Assert.Equal("9/9 COMPLETED", Text("ProgressText"));
            Assert.IsType<CompleteLevelState>(Manager.CurrentMonoState);
            Assert.True(Host.RunUntil(() => GameObject.Find("Intermission") != null, 8));
            Assert.Equal("LEVEL COMPLETE", Text("LevelCompleteTitle"));
            Assert.Equal(1, Manager.TrainingLevelsCompleted);
            // The save file must record TrainingLevelComplete as 1. The check is a plain text
            // search of the XML.
            Assert.Contains("<TrainingLevelComplete>1<", File.ReadAllText(Path.Combine(DataPath, "UserSettings.xml")));
            // The Steps dictionary is keyed by achievement id and holds the steps reported to
            // PlayGamesPlatform.
            Assert.Equal(1, GooglePlayGames.PlayGamesPlatform.Instance.Steps["ACHIEVEMENT_ID_ALL_TRAINING_LEVELS"]);
            Assert.True(GooglePlayGames.PlayGamesPlatform.Instance.Steps["ACHIEVEMENT_ID_DO_YOU_EVEN_JUMP"] > 0);

            session.Run("click NextButton");
            // NextButton loads the next training scene, as level number 2.
            Assert.Equal("WatchYourStepLevel", SceneManager.GetActiveScene().name);
            Assert.Equal(2, Manager.CurrentLevelNumber);
        }

        [Fact]
        public void WatchYourStepBarriersFallsRespawnsAndGameOver()
        {
            Open("WatchYourStepLevel");
            Assert.Equal(3, Manager.Lives);

            // BR runs into a barrier. The jumper stays on Cube.0 and plays BarrierReaction.
            session.Run("tap BR");
            Assert.Equal("Cube.0", JumperCube());
            Assert.Equal("BarrierReaction", Manager.Jumper.AnimationController.CurrentState);

            foreach (var tap in new[] { "TL", "TL", "BL", "TL" }) session.Run("tap " + tap);
            // From Cube.9, a TL tap leaves the cubes. The fall costs one life, 3 to 2, and the
            // jumper comes back on Cube.0.
            Assert.Equal("Cube.9", JumperCube());
            session.Run("tap TL");
            Assert.True(Host.RunUntil(() => Manager.Jumper.dead, 5));
            Assert.Equal(2, Manager.Lives);
            Play();
            Assert.Equal("Cube.0", JumperCube());

            // With one life left, the same route plus the fatal tap ends in game over and then the
            // intermission.
            Manager.Lives = 1;
            foreach (var tap in new[] { "TL", "TL", "BL", "TL", "TL" }) session.Run("tap " + tap);
            Assert.True(Host.RunUntil(() => Manager.CurrentMonoState is GameOverState, 5));
            Assert.True(Host.RunUntil(() => GameObject.Find("Intermission") != null, 8));
            session.Run("click QuitButton");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void PauseStopsTheJumperUntilPlay()
        {
            Open("WatchYourStepLevel");
            session.Run("click PauseButton");
            Assert.Equal("PAUSED", Text("CameraPanTitle"));
            // Pause sets timeScale to 0, and a tap in that state leaves the jumper on Cube.0.
            Assert.Equal(0f, Time.timeScale);

            session.Run("tap TL");
            Assert.Equal("Cube.0", JumperCube());

            session.Run("click PlayButton");
            Assert.Equal(1f, Time.timeScale);
            session.Run("tap TL");
            // After Play restores timeScale 1, the same TL tap moves the jumper to Cube.3.
            Assert.Equal("Cube.3", JumperCube());

            session.Run("click PauseButton");
            session.Run("click ExitButton");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }
    
        [Fact]
        public void AJumperTheLevelHoldsStaysHeldThroughAPause()
        {
            Open("TapAndMoveLevel");
            // The first tap indicator holds the jumper until it is clicked, pause or no pause.
            session.Run("click PauseButton");
            session.Run("click PlayButton");
            session.Run("tap TL");
            Assert.Equal("Cube.0", JumperCube());

            session.Run("click TapIndicator1");
            session.Run("wait 1");
            Assert.NotEqual("Cube.0", JumperCube());

            // A jump that ends during a pause frees the jumper, and Play does not take that back.
            session.Run("click TapIndicator2");
            // The third and fourth indicator clicks each wait one second. The fourth jump starts
            // after the pause, and its wait ends before Play.
            session.Run("wait 1");
            session.Run("click TapIndicator3");
            session.Run("wait 1");
            session.Run("click PauseButton");
            session.Run("click TapIndicator4");
            session.Run("wait 1");
            session.Run("click PlayButton");
            session.Run("tap TR");
            // The TR tap after Play must leave the jumper on Cube.3.
            Assert.Equal("Cube.3", JumperCube());
        }

        /// <summary>The main menu of a player who has done that many training levels.</summary>
        private static void OpenMenu(int trainingLevelsDone)
        {
            // The save folder does not exist until the first write, so it is created before the
            // settings file goes in.
            Directory.CreateDirectory(Application.persistentDataPath);
            // TrainingLevelComplete takes the count passed in, so the menu reads that progress
            // when it loads.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "UserSettings.xml"),
                "<UserSettings><SoundEffectsVolume>1</SoundEffectsVolume><MusicVolume>0.7</MusicVolume><TrainingLevelComplete>" + trainingLevelsDone + "</TrainingLevelComplete></UserSettings>");
            Scenes.Register();
            Host.LoadScene("MainMenu");
            Host.Step(2);
        }

        /// <summary>A new standard game from the menu, with the main game unlocked.</summary>
        private void StartStandardGame()
        {
            // With 3 training levels done, StartButton opens the first standard level.
            OpenMenu(3);
            session.Run("click StartButton");
            Assert.Equal("UpsideDownPyramidLevel", SceneManager.GetActiveScene().name);
            Play();
        }

        /// <summary>With the bomber taken away, only the timer can cost a life.</summary>
        private static void RunOutOfTime()
        {
            // Up to 200 for either the intermission or the ad dialog, whichever comes first.
            Object.Destroy(Object.FindObjectOfType<CubeJumper.Scripts.FloatingBomber.FloatingBomberMainController>().gameObject);
            Assert.True(Host.RunUntil(() => GameObject.Find("Intermission") != null || GameObject.Find("WatchAdDialog") != null, 200));
        }

        [Fact]
        public void StandardTimerCountsDownAndCompletingAddsTheTimeBonus()
        {
            StartStandardGame();
            Assert.Equal(3, Manager.Lives);
            Assert.Equal(1f, Time.timeScale);
            // Its traveling platform joins cube 4's bottom left side to cube 18's top left side.
            Assert.Same(GameObject.Find("Cube.4").GetComponent<ScoringCube>().BottomLeft, GameObject.Find("Cube.18").GetComponent<ScoringCube>().TopLeft);
            // The connecting neighbour is a TravelingPlatformController.
            Assert.IsType<TravelingPlatformController>(GameObject.Find("Cube.18").GetComponent<ScoringCube>().TopLeft);
            Host.RunSeconds(1.5f);
            // After 1.5 seconds the timer text begins "TIME 2:5".
            Assert.StartsWith("TIME 2:5", Text("TimeText"));
            Assert.Equal("SCORE 10", Text("ScoreText"));
            session.Run("click PauseButton");
            // The remaining time must stay exactly the same over 3 seconds of pause.
            float remaining = Manager.CurrentLevel.TimeRemaining;
            Host.RunSeconds(3);
            Assert.Equal(remaining, Manager.CurrentLevel.TimeRemaining);
            session.Run("click PlayButton");

            TakeAwayTheBomber();
            // Nineteen taps, each with a trailing 1 argument, cover the pyramid with the bomber
            // gone.
            foreach (var tap in "BL BL BL BL TL TR TR TR TR TL BL BL BL BL TL TR TR TR TR".Split(' ')) session.Run("tap " + tap + " 1");

            Assert.IsType<CompleteLevelState>(Manager.CurrentMonoState);
            // The time bonus credited must fall between 150 and 180.
            Assert.InRange(Manager.TotalScore.TimeRemaining, 150, 180);
            Assert.True(Host.RunUntil(() => GameObject.Find("Intermission") != null, 8));
            Assert.Equal("LEVEL 1 COMPLETE", Text("LevelCompleteTitle"));
        }

        [Fact]
        public void RunningOutOfTimeOffersRetry()
        {
            StartStandardGame();
            TakeAwayTheBomber();
            // With the bomber gone, only the timer can end the level, within 200.
            Assert.True(Host.RunUntil(() => Manager.CurrentMonoState is CompleteLevelState, 200));
            // Pause and Play before the intermission do not start the expired timer again.
            session.Run("click PauseButton");
            session.Run("click PlayButton");
            Assert.True(Host.RunUntil(() => GameObject.Find("Intermission") != null, 8));
            // Running out of time costs one life, 3 to 2, and the Next button becomes Retry.
            Assert.Equal(2, Manager.Lives);
            Assert.Equal("TIME EXPIRED!", Text("LevelCompleteTitle"));
            Assert.Equal("Retry", Text("NextButtonText"));

            session.Run("click NextButton");
            Assert.Equal("UpsideDownPyramidLevel", SceneManager.GetActiveScene().name);
            // Retry reloads the same scene as level 1.
            Assert.Equal(1, Manager.CurrentLevelNumber);
        }

        [Fact]
        public void RunningOutOfTimeOnTheLastLifeWithNoAdIsGameOver()
        {
            StartStandardGame();
            // One life left, so running out of time ends the game when no ad is ready.
            Manager.Lives = 1;
            RunOutOfTime();

            Assert.Equal("GAME OVER", Text("LevelCompleteTitle"));
            Assert.Equal("Main Menu", Text("NextButtonText"));
            session.Run("click NextButton");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        /// <summary>The last life runs out of time while an ad is ready: the ad dialog opens.</summary>
        private void RunOutOfLivesWithAnAdReady()
        {
            // The rewarded video is made ready with a Finished result before time runs out, so the
            // ad dialog appears.
            StartStandardGame();
            Manager.Lives = 1;
            UnityEngine.Monetization.Monetization.SetReady("rewardedVideo", UnityEngine.Monetization.ShowResult.Finished);
            RunOutOfTime();
            Assert.NotNull(GameObject.Find("WatchAdDialog"));
        }

        [Fact]
        public void WatchingAnAdRestoresThreeLives()
        {
            RunOutOfLivesWithAnAdReady();

            session.Run("click YesButton");

            // Yes restores all three lives, reloads the level and closes the dialog.
            Assert.Equal(3, Manager.Lives);
            Assert.Equal("UpsideDownPyramidLevel", SceneManager.GetActiveScene().name);
            Assert.Null(GameObject.Find("WatchAdDialog"));
        }

        [Fact]
        public void DecliningTheAdEndsTheGameAndPostsTheScore()
        {
            RunOutOfLivesWithAnAdReady();

            session.Run("click NoButton");

            Assert.Null(GameObject.Find("WatchAdDialog"));
            Assert.Equal("GAME OVER", Text("LevelCompleteTitle"));
            Assert.Equal("Main Menu", Text("NextButtonText"));
            session.Run("click NextButton");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // The high-score leaderboard must have received exactly one score, 10.
            Assert.Equal(new long[] { 10 }, GooglePlayGames.PlayGamesPlatform.Instance.Scores["LEADERBOARD_ID_STANDARD_HIGH_SCORE"]);

            // A new game starts again at the base speed.
            session.Run("click StartButton");
            // After that game over, a new game starts with timeScale back at 1.
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
