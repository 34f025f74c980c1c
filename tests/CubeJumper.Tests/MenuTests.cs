/*
 * Drives the menu scenes through the engine host: booting the main menu, reading and saving the
 * settings file, unlocking by training progress, the settings screen's volume controls, training
 * level selection, social sign-in and the exit button. Settings are seeded by writing
 * UserSettings.xml under DataPath before Boot, which then reads them. Click invokes a button's
 * onClick and steps two frames so the scene it opens is active before the next lookup;
 * GameObject.Find only sees active objects in the current scene.
 */
using System.IO;
using System.Linq;
using CubeJumper.Example;
using CubeJumper.Scripts;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Services;
using CubeJumper.Scripts.UI;
using DormeNix.Common.GameManager;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace CubeJumper.Tests
{
    public class MenuTests : EngineTest
    {
        /// <summary>
        /// Looked up on every read, so it always gives the manager instance current at that moment.
        /// </summary>
        private CubeJumperGameManager Manager { get { return GameManagerController<CubeJumperGameManager>.Instance; } }

        /// <summary>
        /// The file must exist before Boot to be read; the third value is the number of training
        /// levels completed.
        /// </summary>
        private void SaveSettings(float sound, float music, int training)
        {
            Directory.CreateDirectory(DataPath);
            File.WriteAllText(Path.Combine(DataPath, "UserSettings.xml"),
                "<UserSettings><SoundEffectsVolume>" + sound + "</SoundEffectsVolume><MusicVolume>" + music +
                "</MusicVolume><TrainingLevelComplete>" + training + "</TrainingLevelComplete></UserSettings>");
        }

        private void Boot()
        {
            // Scenes.Register makes the game's scenes loadable by name before MainMenu is loaded,
            // and two steps let the menu start.
            Scenes.Register();
            Host.LoadScene("MainMenu");
            Host.Step(2);
        }

        private static void Click(string name)
        {
            GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
            Host.Step(2);
        }

        /// <summary>
        /// Reads the lock flag off a main menu button's controller.
        /// </summary>
        private static bool Locked(string name) { return GameObject.Find(name).GetComponent<MenuButtonMainController>().Locked; }

        [Fact]
        public void BootReadsLevelsThemesAndDefaultSettings()
        {
            Boot();

            // With no settings file the defaults are full sound and 0.7 music; the level file
            // holds 16 levels, 10 training and 5 standard, so one is of neither type, and each
            // ThemeId must match one of the three themes.
            Assert.Equal(3, Manager.Themes.Count);
            Assert.Equal(1.0f, Manager.UserSettings.SoundEffectsVolume);
            Assert.Equal(0.7f, Manager.UserSettings.MusicVolume);
            var levels = new CubeJumper.Scripts.LevelXml.LevelReader().ReadLevels();
            Assert.Equal(16, levels.Count);
            Assert.Equal(10, levels.Count(l => l.LevelType == LevelType.Training));
            Assert.Equal(5, levels.Count(l => l.LevelType == LevelType.Standard));
            Assert.All(levels, l => Assert.Contains(Manager.Themes, t => t.Id == l.ThemeId));
        }

        [Fact]
        public void MainGameUnlocksFromThreeTrainingLevelsOnAFreshLaunch()
        {
            SaveSettings(0.4f, 0.2f, 3);
            Boot();

            Assert.Equal(0.4f, Manager.UserSettings.SoundEffectsVolume);
            Assert.Equal(0.2f, Manager.UserSettings.MusicVolume);
            Assert.False(Locked("StartButton"));
            Assert.False(Locked("NeverEndingButton"));

            // Dropping the count to 2 relocks both buttons without a frame being stepped, so the
            // lock follows the manager's live count.
            Manager.TrainingLevelsCompleted = 2;
            Assert.True(Locked("StartButton"));
            Assert.True(Locked("NeverEndingButton"));
        }

        [Fact]
        public void SettingsChangeVolumesAndBackSavesAndReturns()
        {
            Boot();
            Click("SettingsButton");
            Assert.Equal("Settings", SceneManager.GetActiveScene().name);

            // Bar n sets n tenths: SoundBar6 gives 0.6 and MusicBar3 gives 0.3 on the playing
            // music source.
            Click("SoundBar6");
            Assert.Equal(0.6f, Manager.UserSettings.SoundEffectsVolume, 4);
            Click("MusicBar3");
            // The music source is the only one on the manager that both loops and is playing.
            AudioSource music = Manager.GetComponents<AudioSource>().Single(s => s.loop && s.isPlaying);
            Assert.Equal(0.3f, music.volume, 4);
            // Muting sets both the stored music volume and the source to 0 and clears every
            // MusicBar toggle.
            GameObject.Find("MuteMusic").GetComponent<Toggle>().isOn = true;
            Assert.Equal(0f, Manager.UserSettings.MusicVolume);
            Assert.Equal(0f, music.volume);
            Assert.Equal(0, Object.FindObjectsOfType<Toggle>().Count(t => t.name.StartsWith("MusicBar") && t.isOn));

            // Back both returns to MainMenu and saves the file, which must then hold 0.6 for sound
            // and 0 for the muted music.
            Click("BackButton");

            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            string saved = File.ReadAllText(Path.Combine(DataPath, "UserSettings.xml"));
            Assert.Contains("<SoundEffectsVolume>0.6", saved);
            Assert.Contains("<MusicVolume>0</MusicVolume>", saved);
        }

        [Fact]
        public void TrainingSelectionLocksLaterLevelsAndLoadsTheChosenOne()
        {
            SaveSettings(1f, 0.7f, 2);
            Boot();
            string requested = null;
            // The registered callback records the load instead of building the scene, so the test
            // only checks which scene was asked for.
            Host.RegisterScene("LeapOfFaithLevel", () => requested = "LeapOfFaithLevel");
            Click("TrainingButton");

            var buttons = Object.FindObjectOfType<TrainingLevelSelectionViewModel>().TrainingLevelButtons;
            // With two levels done, levels 1 to 3 are open and 4 to 10 locked.
            Assert.Equal(new[] { false, false, false, true, true, true, true, true, true, true }, buttons.Select(b => b.Locked));

            // Level 3 loads LeapOfFaithLevel and sets the current level number and the training
            // launch type on the manager.
            Click("TrainingLevel3");

            Assert.Equal("LeapOfFaithLevel", requested);
            Assert.Equal(3, Manager.CurrentLevelNumber);
            Assert.Equal(MenuLaunchType.Training, Manager.MenuLevelLaunch);
        }

        [Fact]
        public void MenuSignsInAndShowsLeaderboardsAndAchievements()
        {
            Boot();
            // Boot signs in through the achievement service, which makes the Play Games platform
            // the active social platform.
            var service = (AndroidAchievementService)Manager.AchievementsService;
            Assert.True(service.IsSignedIn);
            Assert.Same(PlayGamesPlatform.Instance, Social.Active);

            service.AddScoreToLeaderBoard(LeaderboardToken.StandardGame, 42);
            var output = new StringWriter();
            // Console output is captured to read what the leaderboard and achievement screens
            // print, then put back.
            TextWriter original = System.Console.Out;
            System.Console.SetOut(output);
            Click("LeaderboardsButton");
            Click("AchievementsButton");
            System.Console.SetOut(original);

            Assert.Contains("LEADERBOARD_ID_STANDARD_HIGH_SCORE best 42", output.ToString());
            Assert.Contains("[Social] achievements", output.ToString());
        }

        [Fact]
        public void UnknownAchievementsLeaveTheTrainingFlagAlone()
        {
            // The platform user signs in and gets progress on an unrelated achievement before the
            // service exists; authenticating the service must then leave AllTrainingLevels locked.
            PlayGamesPlatform.Instance.localUser.Authenticate(null);
            PlayGamesPlatform.Instance.ReportProgress("SOME_OTHER_ACHIEVEMENT", 100, null);
            var service = new GameObject("Service").AddComponent<AndroidAchievementService>();

            service.AuthenticateUser();

            Assert.True(service.IsSignedIn);
            Assert.False(service.CheckIfAchievementIsUnlocked(AchievementToken.AllTrainingLevels));
        }

        [Fact]
        public void ExitQuits()
        {
            // The exit button must ask to quit, which the host records in QuitRequested.
            Boot();
            Click("ExitButton");
            Assert.True(Host.QuitRequested);
        }
    }
}
