/*
 * Acts as the game-wide manager that stays alive across scene loads. Start reads every level and
 * theme from XML, loads saved settings, and then either waits in the main menu or starts the level
 * of the scene it was launched in. AdvanceToTheNextLevel picks the next level definition from the
 * launch type and indices, assigns a theme and changes scene. OnSceneChangeCompleted then maps the
 * loaded scene to a level type, and StartLevel binds the level controller, HUD and jumper to that
 * definition. Lives, score, time scale, music tracks, cube groups and the slinky and electron
 * spawn triggers are shared state that levels read and change through this object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Jumper;
using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.LevelXml;
using CubeJumper.Scripts.Services;
using CubeJumper.Scripts.Settings;
using CubeJumper.Scripts.States;
using CubeJumper.Scripts.Theme;
using CubeJumper.Scripts.UI;
using DormeNix.Common.Events;
using DormeNix.Common.GameManager;
using UnityEngine;
using UnityEngine.Monetization;
using UnityEngine.SceneManagement;
using CubeJumper.Scripts.Constants;
using CubeContactsSource = CubeJumper.Scripts.Constants.CubeContactSource;
using LevelType = CubeJumper.Scripts.Constants.LevelType;
using MenuLaunchType = CubeJumper.Scripts.Constants.MenuLaunchType;
using Object = UnityEngine.Object;


namespace CubeJumper.Scripts
{
    public class CubeJumperGameManager : GameManagerController<CubeJumperGameManager>
    {
        /// <summary>
        /// Backing value for DisplayScore, whose setter also formats it for the HUD.
        /// </summary>
        private int totalScore;
        /// <summary>
        /// Cube groups registered by the current level through AddCubeGroup. AdvanceToTheNextLevel
        /// clears it between levels, and does its reset and wrap-around work only once this list
        /// exists.
        /// </summary>
        private List<CubeGroup> cubeGroups;
        /// <summary>
        /// Filled once in Start by splitting the XML levels by type; currentLevelIndex indexes into
        /// these lists.
        /// </summary>
        private List<LevelXml.Level> standardLevels;
        private List<LevelXml.Level> trainingLevels;
        /// <summary>
        /// If the XML holds more than one never-ending level, the last one read replaces the
        /// others.
        /// </summary>
        private LevelXml.Level neverEndingLevel;
        private List<GenericTheme> themes;
        private LevelController currentLevel;
        private LevelHudViewModel levelHud;
        private UserSettings userSettings;
        private string settingsStoragePath;

        public JumperScore TotalScore = new JumperScore();

        /// <summary>
        /// Set to -1 by the main menu so the first advance lands on index 0; a retry leaves it
        /// unchanged.
        /// </summary>
        private int currentLevelIndex;
        /// <summary>
        /// Advances together with the level index but wraps against the theme count, so themes
        /// rotate on their own cycle.
        /// </summary>
        private int currentThemeIndex;
        private int currentLevelNumber;

        /// <summary>
        /// Index into backGroundMusicTracks. The value -1 marks the main menu state, where track 0
        /// plays without being counted as the current track.
        /// </summary>
        private int currentMusicTrack;

        /// <summary>
        /// Callback set by a level and fired once by SpawnSlinky. slinkySpawnCubeName holds the
        /// cube index paired with it, or -1 when no spawn is pending.
        /// </summary>
        private Action slinkySpawnTrigger;
        private int slinkySpawnCubeName;


        private bool isSlinkyActive;
        private bool isElectronActive;
        private CubeContactsSource contactSource;

        /// <summary>
        /// Same pairing as the slinky trigger, used by SpawnElectron and cleared by
        /// ClearElectronSpawnTrigger.
        /// </summary>
        private Action electronSpawnTrigger;
        private int electronSpawnCubeName;

        /// <summary>
        /// Created lazily by LoadBackgroundMusic as four looping sources on this GameObject; it is
        /// null until the first music call.
        /// </summary>
        private AudioSource[] backGroundMusicTracks;


        private CubeGroup activeCubeGroup;

        public string adPlatformid = String.Empty;

        private IAchievementsService achievementsService;

        /// <summary>
        /// Adds an AndroidAchievementService component on the first read and returns that same
        /// instance afterwards.
        /// </summary>
        public IAchievementsService AchievementsService
        {
            get
            {
                if (achievementsService == null)
                {
                    achievementsService = this.gameObject.AddComponent<AndroidAchievementService>();
                }

                return achievementsService;
            }
        }

        public JumperMainController Jumper;
        public CubeJumperCameraController CameraController;
        public int RascalCount;
        public int PillCount;
        public int FloatingBomberShotCount;

        private int lives;
        private float currentTimeScale;
        private int trainingLevelsComplete;
        private AudioSource buttonSound;

        /// <summary>
        /// The setter publishes TrainingLevelCountChangedEvent on every assignment, even when the
        /// value is unchanged. This includes the assignment LoadUserSettings makes.
        /// </summary>
        public int TrainingLevelsCompleted
        {
            get
            {
                return trainingLevelsComplete;
            }

            set
            {
                trainingLevelsComplete = value;
                EventManager.Publish(Constants.EventKey.TrainingLevelCountChangedEvent);
            }
        }

        /// <summary>
        /// Returns false until Start has built the training list. After that it is true from three
        /// completed training levels; for example, 2 gives false and 3 gives true.
        /// </summary>
        public bool MainGameUnlocked
        {
            get
            {
                if (trainingLevels != null)
                {
                    return TrainingLevelsCompleted >= 3;
                }
                else
                {
                    return false;
                }
            }
        }

        public int CurrentLevelNumber
        {
            get
            {
                return currentLevelNumber;
            }
        }

        /// <summary>
        /// The difficulty speed, kept apart from Time.timeScale. PauseGame can set Time.timeScale
        /// to 0 and ResumeTimeScale can restore this value afterwards.
        /// </summary>
        public float CurrentTimeScale
        {
            get
            {
                return currentTimeScale;
            }
        }

        /// <summary>
        /// Upper bound that IncrementTimeScaleDifficulty clamps to.
        /// </summary>
        public float MaxTimeScale
        {
            get
            {
                return 3;
            }
        }

        public CubeContactsSource LastCubeContactSource
        {
            get
            {
                return contactSource;
            }

            set
            {
                contactSource = value;
            }
        }

        /// <summary>
        /// Gets or sets the total number of lives the player currently has.
        /// </summary>
        /// <value>The lives.</value>
        public int Lives
        {
            get
            {
                return lives;
            }
            // Only a changed value is stored, and anything at or below zero is clamped to 0; for
            // example, assigning -2 with 1 life stores 0. The HUD's extra-life queue is refreshed
            // whenever a HUD exists.
            set
            {
                if (value != lives)
                {
                    lives = value;
                    if (lives <= 0)
                    {
                        lives = 0;
                    }

                    if (LevelHud != null)
                    {
                        LevelHud.UpdateExtraLifeQueue();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the active group, handling the changing of indicators, etc. when
        /// the group changes.
        /// </summary>
        /// <value>The active group.</value>
        public CubeGroup ActiveGroup
        {
            get
            {
                return activeCubeGroup;
            }
            // The first assignment only activates the group. Later ones swap IsActive only when
            // the new group's GameObject differs, so reassigning the same group leaves its flag
            // alone.
            set
            {
                if (activeCubeGroup == null)
                {
                    activeCubeGroup = value;
                    activeCubeGroup.IsActive = true;
                }
                else if (value.gameObject.Equals(activeCubeGroup.gameObject) == false)
                {
                    activeCubeGroup.IsActive = false;
                    activeCubeGroup = value;
                    activeCubeGroup.IsActive = true;
                }

            }
        }

        public UserSettings UserSettings
        {
            get
            {
                return userSettings;
            }
        }


        public int SlinkySpawnCubeName
        {
            get
            {
                return slinkySpawnCubeName;
            }
        }

        public int ElectronSpawnCubeName
        {
            get
            {
                return electronSpawnCubeName;
            }
        }

        /// <summary>
        /// Gets the cube groups of the active level.
        /// </summary>
        /// <value>The cube groups.</value>
        public List<CubeGroup> GetCurrentCubeGroups()
        {
            return cubeGroups;
        }

        /// <summary>
        /// Gets the Level Controller of the main
        /// level object that is loaded into the
        /// gameObject
        /// </summary>
        /// <value>The level definition.</value>
        public LevelController CurrentLevel
        {
            get
            {
                return currentLevel;
            }
        }

        public LevelHudViewModel LevelHud
        {
            get
            {
                return levelHud;
            }
        }

        public int DisplayScore
        {
            get
            {
                return totalScore;
            }
            // Training levels always show 0, although the real total is still stored. This setter
            // needs CurrentLevel and the HUD to have been set by StartLevel.
            set
            {
                totalScore = value;

                string outputString = string.Empty;
                switch (CurrentLevel.LevelType)
                {
                    case LevelType.Training:
                        outputString = string.Format(UITokens.ScoreFormat, 0);
                        break;
                    case LevelType.Standard:
                    case LevelType.NeverEnding:
                        outputString = string.Format(UITokens.ScoreFormat, totalScore);
                        break;
                }

                levelHud.UpdateScore(outputString);
            }
        }

        /// <summary>
        /// Gets or sets the menu level launch.
        /// </summary>
        /// <value>The menu level launch.</value>
        public MenuLaunchType MenuLevelLaunch { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is slinky active.
        /// </summary>
        /// <value><c>true</c> if this instance is slinky active; otherwise, <c>false</c>.</value>
        public bool IsSlinkyActive
        {
            get
            {
                return isSlinkyActive;
            }
        }

        public bool IsElectronActive
        {
            get
            {
                return isElectronActive;
            }
        }

        /// <summary>
        /// Gets the list of themes
        /// </summary>
        public List<GenericTheme> Themes
        {
            get
            {
                return themes;
            }
        }

        /*******************************
         * Level Management Methods
         * ******************************/

        /// <summary>
        /// Initializes the singleton instance after creation.
        /// </summary>
        public override void Start()
        {
           
            base.Start();
            // The value -1 means no slinky or electron spawn is pending, matching what the Clear
            // methods set.
            slinkySpawnCubeName = -1;
            electronSpawnCubeName = -1;
            Application.targetFrameRate = 30;
            // Keeps the manager, its music sources and its loaded level lists alive across scene
            // changes.
            DontDestroyOnLoad(gameObject);

            adPlatformid = "YOUR_UNITY_ADS_GAME_ID";
            standardLevels = new List<LevelXml.Level>();
            LevelReader xmlReader = new LevelReader();
            trainingLevels = new List<LevelXml.Level>();
            // Themes and levels are read only here; AdvanceToTheNextLevel and StartLevel just
            // index into these lists.
            themes = new List<GenericTheme>(xmlReader.ReadThemes());
            // Load up all defined levels
            foreach (LevelXml.Level level in xmlReader.ReadLevels())
            {
                switch (level.LevelType)
                {
                    case LevelType.NeverEnding:
                        {
                            neverEndingLevel = level;
                            break;
                        }
                    case LevelType.Standard:
                        {
                            standardLevels.Add(level);
                            break;
                        }
                    case LevelType.Training:
                        {
                            trainingLevels.Add(level);
                            break;
                        }
                }
            }

            // Initialises Unity Monetization with the platform id and test mode off, so DisplayAd
            // can later request placement content.
            Monetization.Initialize(adPlatformid, false);

            // Settings load before the scene switch because starting a level immediately plays
            // music at the saved volume.
            LoadUserSettings();

            string activeScene = SceneManager.GetActiveScene().name;
            // Decides whether the game starts from the menu or directly inside a level scene.
            switch (activeScene)
            {
                case LevelToken.MainMenuScene:
                    // The -1 indices make the first AdvanceToTheNextLevel land on level 0 and
                    // theme 0.
                    currentLevelIndex = -1;
                    currentThemeIndex = -1;
                    currentLevelNumber = 0;
                    totalScore = 0;
                    // The first game of a run takes its themes the way later ones do.
                    cubeGroups = new List<CubeGroup>();
                    break;

                case LevelToken.TapAndMoveLevelName:
                case LevelToken.WatchYourStepLevelName:
                case LevelToken.LeapOfFaithLevelName:
                case LevelToken.SurfTheGapLevelName:
                case LevelToken.LookOutFromAboveLevelName:
                case LevelToken.ThatButtonDoesStuffLevelName:
                case LevelToken.HighVoltageLevelName:
                case LevelToken.SlinkyOnTheHuntLevelName:
                case LevelToken.StompThatRascalLevelName:
                case LevelToken.FallingHelpersLevelName:
                case LevelToken.UpsideDownPyramidLevelSceneName:
                case LevelToken.StaircaseLevelName:
                case LevelToken.StaircaseDerpLevelName:
                case LevelToken.CogLevelName:
                case LevelToken.ElevatorLevelName:
                case LevelToken.DoubleSwitchLevelName:
                case LevelToken.NeverEndingLevelName:
                {
                    // A level scene opened directly uses the Debug launch type, which StartLevel
                    // resolves by level type instead of by index. OnSceneChangeCompleted is called
                    // by hand because no scene change led into this scene.
                    MenuLevelLaunch = MenuLaunchType.Debug;
                    // The never-ending level starts with one life and every other level with
                    // three, the same counts HandleShowResult restores after a rewarded ad.
                    if (activeScene == LevelToken.NeverEndingLevelName)
                    {
                        lives = 1;
                    }
                    else
                    {
                        lives = 3;
                    }
                    OnSceneChangeCompleted();
                    break;
                }
            }

            // The manager's own source, not a music track the menu may already have added.
            this.buttonSound = this.gameObject.GetComponents<AudioSource>().FirstOrDefault(source => backGroundMusicTracks == null || !backGroundMusicTracks.Contains(source));

        }
       
        /// <summary>
        /// Maps the loaded scene name to the level type passed to StartLevel, and both staircase
        /// scenes share StaircaseLevel. The main menu resets speed, music and indices instead of
        /// starting a level.
        /// </summary>
        public override void OnSceneChangeCompleted()
        {
            base.OnSceneChangeCompleted();

            // Stops the previous scene's track before the new level picks the next one; in the
            // menu state (-1) nothing is stopped.
            StopCurrentMusic();

            switch (SceneManager.GetActiveScene().name)
            {
                case LevelToken.TapAndMoveLevelName:
                    {
                        StartLevel(typeof(TapAndMoveLevel));
                        break;
                    }
                case LevelToken.WatchYourStepLevelName:
                    {
                        StartLevel(typeof(WatchYourStepLevel));
                        break;
                    }
                case LevelToken.LeapOfFaithLevelName:
                    {
                        StartLevel(typeof(LeapOfFaithLevel));
                        break;
                    }
                case LevelToken.SurfTheGapLevelName:
                    {
                        StartLevel(typeof(SurfTheGapLevel));
                        break;
                    }
                case LevelToken.LookOutFromAboveLevelName:
                    {
                        StartLevel(typeof(LookOutFromAboveLevel));
                        break;
                    }
                case LevelToken.ThatButtonDoesStuffLevelName:
                    {
                        StartLevel(typeof(ThatButtonDoesStuffLevel));
                        break;
                    }
                case LevelToken.HighVoltageLevelName:
                    {
                        StartLevel(typeof(HighVoltageLevel));
                        break;
                    }
                case LevelToken.SlinkyOnTheHuntLevelName:
                    {
                        StartLevel(typeof(SlinkyOnTheHuntLevel));
                        break;
                    }
                case LevelToken.StompThatRascalLevelName:
                    {
                        StartLevel(typeof(StompThatRascalLevel));
                        break;
                    }
                case LevelToken.FallingHelpersLevelName:
                    {
                        StartLevel(typeof(FallingHelpersLevel));
                        break;
                    }
                case LevelToken.UpsideDownPyramidLevelSceneName:
                    {
                        StartLevel(typeof(UpsideDownPyramidLevel));
                        break;
                    }
                case LevelToken.StaircaseLevelName:
                case LevelToken.StaircaseDerpLevelName:
                {
                    StartLevel(typeof(StaircaseLevel));
                    break;
                }
                case LevelToken.CogLevelName:
                    {
                        StartLevel(typeof(CogLevel));
                        break;
                    }
                case LevelToken.ElevatorLevelName:
                    {
                        StartLevel(typeof(ElevatorLevel));
                        break;
                    }
                case LevelToken.DoubleSwitchLevelName:
                    {
                        StartLevel(typeof(DoubleSwitchLevel));
                        break;
                    }
                case LevelToken.NeverEndingLevelName:
                    {
                        StartLevel(typeof(NeverEndingLevel));
                        break;
                    }
                case LevelToken.MainMenuScene:
                    {
                        ResetTimeScale();
                        PlayMainMenuMusic();
                        // Only the indices are reset here, not totalScore or lives, so the next
                        // advance starts again from level 0.
                        currentLevelIndex = -1;
                        currentThemeIndex = -1;
                        currentLevelNumber = 0;
                        break;
                    }
            }
        }

        /// <summary>
        /// Binds the scene's level controller, HUD and jumper, picks the XML definition, attaches
        /// its theme, labels the HUD and starts the next music track. It expects objects with the
        /// structure, HUD and jumper names to exist in the loaded scene.
        /// </summary>
        private void StartLevel(Type xmlType)
        {
            // Raises the initial 0, or any value below 1, to 1 so IncrementTimeScaleDifficulty has
            // something to multiply. Time.timeScale itself is not changed here.
            if (currentTimeScale <= 1)
            {
                currentTimeScale = 1;
            }

            SetMonoState<PanLevelState>();

            currentLevel = GameObject.Find(LevelToken.StructureName).GetComponent<LevelController>();

            GameObject levelHudView = GameObject.Find(UITokens.LevelHudObjectName);
            levelHud = levelHudView.GetComponent<LevelHudViewModel>();

            // Unity's overloaded equality reports a destroyed object as null, so a jumper from an
            // unloaded scene is looked up again and its landing and death flags are reset. A
            // jumper that is still live keeps its flags.
            if (Jumper == null)
            {
                Jumper = GameObject.Find(JumperTokens.GameObjectName).GetComponent<JumperMainController>();
                Jumper.dead = false;
                Jumper.HasLandedOnFirstCube = false;
            }

            LevelXml.Level levelDefinition = null;

            // Training and Standard pick by currentLevelIndex. Debug matches the runtime type of
            // each XML level against xmlType, searching the standard levels before the training
            // ones.
            switch (MenuLevelLaunch)
            {
                case MenuLaunchType.Training:
                    levelDefinition = trainingLevels[currentLevelIndex];
                    break;
                case MenuLaunchType.Standard:
                    levelDefinition = standardLevels[currentLevelIndex];
                    break;
                case MenuLaunchType.NeverEnding:
                    levelDefinition = neverEndingLevel;
                    break;
                case MenuLaunchType.Debug:
                {
                    if (xmlType == typeof(NeverEndingLevel))
                    {
                        levelDefinition = neverEndingLevel;
                    }
                    else
                    {
                        levelDefinition = standardLevels.FirstOrDefault(l => l.GetType() == xmlType);
                        if (levelDefinition == null)
                        {
                            levelDefinition = trainingLevels.FirstOrDefault(l => l.GetType() == xmlType);
                        }
                    }
                    break;
                }
            }

            // Resolves the ThemeId that AdvanceToTheNextLevel may have just set; if no theme has a
            // matching id, the theme becomes null.
            levelDefinition.GenericTheme = themes.FirstOrDefault(t => t.Id == levelDefinition.ThemeId);
            
            string levelLabel = string.Empty;
            // Standard levels show a numbered label from CurrentLevelNumber; for example, level 4
            // formats 4 into LevelFormat. Training and never-ending levels show their camera pan
            // title instead.
            switch (levelDefinition.LevelType)
            {
                case LevelType.Standard:
                    levelLabel = string.Format(UITokens.LevelFormat, CurrentLevelNumber);

                    break;
                case LevelType.Training:
                    levelLabel = levelDefinition.CameraPanTitle;
                    break;
                case LevelType.NeverEnding:
                    levelLabel = levelDefinition.CameraPanTitle;
                    break;
            }

            levelHud.UpdateLevelName(levelLabel);

            // The definition must be fully prepared, theme included, before the level controller
            // receives it.
            currentLevel.SetLevelDefinition(levelDefinition);
            LevelHud.UpdateExtraLifeQueue();
            PlayNextMusicTrack();
        }

        /// <summary>
        /// Scales the saved effects volume by the modifier; for example, 0.8 with a modifier of 0.5
        /// plays at 0.4.
        /// </summary>
        public void PlayAudio(AudioSource audioSource, float volumeModifier = 1)
        {
            audioSource.volume = userSettings.SoundEffectsVolume * volumeModifier;
            audioSource.Play();
        }

        /// <summary>
        /// Track 0 is the menu tune; this loads the sources first, since the menu can be the first
        /// music call.
        /// </summary>
        public void PlayMainMenuMusic()
        {
            LoadBackgroundMusic();
            StopCurrentMusic();

            // If the menu track is still running from an earlier call, currentMusicTrack is
            // already -1. StopCurrentMusic then left it alone, and this return keeps it playing
            // without a restart.
            if (backGroundMusicTracks[0].isPlaying)
            {
                return;
            }

            // Setting -1 keeps StopCurrentMusic from stopping the menu track and makes the next
            // PlayNextMusicTrack use index 0.
            currentMusicTrack = -1;
            backGroundMusicTracks[0].volume = UserSettings.MusicVolume;
            backGroundMusicTracks[0].Play();
        }

        /// <summary>
        /// Steps through all four sources in a cycle. From index 3 the next call wraps to 0, and
        /// from the menu state -1 becomes 0.
        /// </summary>
        public void PlayNextMusicTrack()
        {
            LoadBackgroundMusic();
            currentMusicTrack++;

            if (currentMusicTrack >= backGroundMusicTracks.Length)
            {
                currentMusicTrack = 0;
            }

            // Stops the newly chosen index if it is still playing, such as the menu track when -1
            // became 0, so Play starts it from the beginning.
            StopCurrentMusic();
            backGroundMusicTracks[currentMusicTrack].volume = UserSettings.MusicVolume;
            backGroundMusicTracks[currentMusicTrack].Play();
        }

        /// <summary>
        /// Applies the saved music volume to every source, whether it is playing or not.
        /// </summary>
        public void UpdateMusicVolume()
        {
            for (int index = 0; index < backGroundMusicTracks.Length; index++)
            {
                backGroundMusicTracks[index].volume = UserSettings.MusicVolume;
            }
        }

        /// <summary>
        /// The null check covers calls made before LoadBackgroundMusic has created the sources, and
        /// the -1 check covers the menu state.
        /// </summary>
        public void StopCurrentMusic()
        {
            if (backGroundMusicTracks != null)
            {
                if (currentMusicTrack > -1 && backGroundMusicTracks[currentMusicTrack].isPlaying)
                {
                    backGroundMusicTracks[currentMusicTrack].Stop();
                }
            }

        }

        /// <summary>
        /// Sets the slinky spawn trigger.
        /// </summary>
        /// <param name="action">Action.</param>
        public void SetSlinkySpawnTrigger(Action action, int index)
        {
            // A later call replaces any pending trigger. The index is exposed through
            // SlinkySpawnCubeName until the spawn fires or is cleared.
            slinkySpawnTrigger = action;
            slinkySpawnCubeName = index;
        }

        public void SetElectronSpawnTrigger(Action action, int index)
        {
            electronSpawnTrigger = action;
            electronSpawnCubeName = index;
        }

        /// <summary>
        /// Clears the slink sunspawn trigger.
        /// </summary>
        public void ClearSlinkSpawnTrigger()
        {
            // Resets the trigger, cube index and active flag together; AdvanceToTheNextLevel calls
            // this between levels.
            slinkySpawnTrigger = null;
            slinkySpawnCubeName = -1;
            isSlinkyActive = false;
        }

        public void ClearElectronSpawnTrigger()
        {
            electronSpawnTrigger = null;
            electronSpawnCubeName = -1;
            isElectronActive = false;
        }

        /// <summary>
        /// Spawns the slinky through the stored spawn trigger.
        /// </summary>
        public void SpawnSlinky()
        {
            // In development builds a level can turn off slinky spawning through DebugAllowSlinky;
            // release builds skip this check.
            if (Debug.isDebugBuild && !CurrentLevel.DebugAllowSlinky)
            {
                return;
            }

            // A trigger must have been set before this call, and it fires once. The trigger and
            // cube index are cleared afterwards, while isSlinkyActive stays true until
            // ClearSlinkSpawnTrigger runs.
            isSlinkyActive = true;
            slinkySpawnTrigger();
            CurrentLevel.OnSlinkySpawn();
            slinkySpawnTrigger = null;
            slinkySpawnCubeName = -1;
        }

        public void SpawnElectron()
        {
            // Uses the same development-build gate and one-shot pattern as SpawnSlinky, checking
            // DebugAllowElectron instead.
            if (Debug.isDebugBuild && !CurrentLevel.DebugAllowElectron)
            {
                return;
            }

            isElectronActive = true;
            electronSpawnTrigger();
            CurrentLevel.OnElectronSpawn();
            electronSpawnTrigger = null;
            electronSpawnCubeName = -1;
        }


        public void AddCubeGroup(CubeGroup group)
        {
            // Creates the list on first use, so levels can register groups even when the manager
            // did not start in the menu.
            if (cubeGroups == null)
            {
                cubeGroups = new List<CubeGroup>();
            }
            cubeGroups.Add(group);
        }

        public void RemoveCubeGroup(CubeGroup group)
        {
            // A removal before any group was added does nothing.
            if (cubeGroups != null)
            {
                cubeGroups.Remove(group);
            }
        }

        /// <summary>
        /// Overwrites the file through FileMode.Create after copying the training count into the
        /// settings. It relies on LoadUserSettings having set settingsStoragePath.
        /// </summary>
        public void SaveUserSettings()
        {
            using (FileStream fs = new FileStream(settingsStoragePath, FileMode.Create, FileAccess.ReadWrite))
            {
                userSettings.TrainingLevelComplete = TrainingLevelsCompleted;

                XmlSerializer serializer = new XmlSerializer(typeof(UserSettings));
                serializer.Serialize(fs, GameManagerController<CubeJumperGameManager>.Instance.UserSettings);
            }
        }

        public void LoadUserSettings()
        {
            // The path is computed only here, so SaveUserSettings works only after this method has
            // run at least once.
            settingsStoragePath = Path.Combine(Application.persistentDataPath, StringTokens.SettingsFileName);

            if (File.Exists(settingsStoragePath))
            {
                using (FileStream fs = new FileStream(settingsStoragePath, FileMode.Open, FileAccess.ReadWrite))
                {
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(UserSettings));
                        // A file holding some other type gives null from the cast. The next line
                        // then throws a NullReferenceException, which the catch handles like any
                        // parse error by creating default settings.
                        userSettings = serializer.Deserialize(fs) as UserSettings;
                        TrainingLevelsCompleted = userSettings.TrainingLevelComplete;
                    }
                    catch (Exception e)
                    {
                        MonoBehaviour.print(e);
                        // TrainingLevelsCompleted is not changed on this path and keeps its
                        // current value.
                        CreateDefaultSettings();
                    }
                }
            }
            else
            {
                CreateDefaultSettings();
            }
        }

        public void IncrementTimeScaleDifficulty()
        {
            // Grows the level's own speed, not Time.timeScale, which a time warp may be slowing.
            if (currentTimeScale < MaxTimeScale)
            {
                // Compounds by 3% per call: 1.0, 1.03, 1.0609 and so on. Starting from 1, the 38th
                // increment would pass 3 and is capped.
                currentTimeScale += (currentTimeScale * 0.03f);
                if (currentTimeScale > MaxTimeScale)
                {
                    currentTimeScale = MaxTimeScale;
                }

                Time.timeScale = currentTimeScale;
            }
        }

        // full reset of the difficulty to start
        public void ResetTimeScale()
        {
            // A full reset also clears FloatingBomberShotCount, which ResumeTimeScale leaves
            // alone.
            FloatingBomberShotCount = 0;
            currentTimeScale = 1.0f;
            Time.timeScale = currentTimeScale;
        }

        // restore the stored time scale
        public void ResumeTimeScale()
        {
            Time.timeScale = currentTimeScale;
        }

        public void PauseGame()
        {
            Time.timeScale = 0.0f;
            // Pause keeps the track's position so ResumeFromPause can continue it;
            // currentMusicTrack must point at a created source.
            backGroundMusicTracks[currentMusicTrack].Pause();
        }

        public void ResumeFromPause()
        {
            // Restores the stored difficulty speed rather than 1, so a paused level resumes at its
            // earned pace.
            ResumeTimeScale();
            backGroundMusicTracks[currentMusicTrack].UnPause();
        }

        /**************************
        * Navigation Methods
        * ***********************/

        /// <summary>
        /// This method will ensure a level that was
        /// selected from the training menu is loaded
        /// from the proper stopping position.
        /// </summary>
        /// <param name="index">Index.</param>
        public void StartSpecificTrainingLevel(int index)
        {
            // Subtracting one offsets the increment in AdvanceToTheNextLevel, so the level loaded
            // is trainingLevels[index]. For example, index 2 sets currentLevelIndex to 1, which
            // the advance raises back to 2.
            MenuLevelLaunch = MenuLaunchType.Training;
            currentLevelIndex = index - 1;
            currentLevelNumber = index;

            AdvanceToTheNextLevel();
        }

        /// <summary>
        /// Advances to the next level.
        /// </summary>
        public void AdvanceToTheNextLevel(bool retryCurrentLevel = false)
        {
            // A retry keeps all three counters, so the same level, theme and number load again.
            if (retryCurrentLevel == false)
            {
                currentLevelIndex++;
                currentThemeIndex++;
                currentLevelNumber++;
            }

            // This whole reset and wrap-around block runs only when cubeGroups exists; the menu
            // branch of Start and AddCubeGroup create it.
            if (cubeGroups != null)
            {
                isElectronActive = false;
                isSlinkyActive = false;
                cubeGroups.Clear();
                ClearSlinkSpawnTrigger();
                ClearElectronSpawnTrigger();

                switch (MenuLevelLaunch)
                {
                    case MenuLaunchType.Standard:

                        // Level 1 of a new game and a retry keep the speed; only a real advance
                        // past level 1 makes it faster.
                        if (currentLevelNumber > 1 && !retryCurrentLevel)
                        {
                            IncrementTimeScaleDifficulty();
                        }

                        // End the list is reached and restart at begining.
                        if (currentLevelIndex >= standardLevels.Count)
                        {
                            currentLevelIndex = 0;
                        }

                        if (currentThemeIndex >= themes.Count)
                        {
                            currentThemeIndex = 0;
                        }

                        // Writes the theme id into the shared XML level object, where StartLevel
                        // later resolves it to a GenericTheme.
                        standardLevels[currentLevelIndex].ThemeId = themes[currentThemeIndex].Id;

                        break;
                    case MenuLaunchType.Training:

                        // Once the training levels are complete, we'll fall back on
                        // the main menu.
                        if (currentLevelIndex >= trainingLevels.Count)
                        {
                            ChangeScene(LevelToken.MainMenuScene);
                            return;
                        }

                        break;
                    case MenuLaunchType.Debug:

                        // End the list is reached and restart at begining.
                        if (currentLevelIndex >= (standardLevels.Count + trainingLevels.Count))
                        {
                            currentLevelIndex = 0;
                        }

                        break;
                }
            }

            LevelXml.Level levelToAdvanceTo = null;

            switch (MenuLevelLaunch)
            {
                case MenuLaunchType.Standard:
                    {
                        levelToAdvanceTo = standardLevels[currentLevelIndex];
                        break;
                    }
                case MenuLaunchType.Training:
                    {
                        levelToAdvanceTo = trainingLevels[currentLevelIndex];
                        break;
                    }
                case MenuLaunchType.Debug:
                    {
                        List<LevelXml.Level> currentLevelList = new List<LevelXml.Level>();
                        currentLevelList.AddRange(trainingLevels);
                        currentLevelList.AddRange(standardLevels);

                        levelToAdvanceTo = currentLevelList[currentLevelIndex];
                        break;
                    }
            }

            // The runtime type name of the XML level picks the scene. Both spellings of the
            // staircase type go to the same scene, and a name not listed here changes no scene.
            switch (levelToAdvanceTo.GetType().Name)
            {
                case "TapAndMoveLevel":
                    {
                        ChangeScene(LevelToken.TapAndMoveLevelName);
                        break;
                    }
                case "WatchYourStepLevel":
                    {
                        ChangeScene(LevelToken.WatchYourStepLevelName);
                        break;
                    }
                case "LeapOfFaithLevel":
                    {
                        ChangeScene(LevelToken.LeapOfFaithLevelName);
                        break;
                    }
                case "SurfTheGapLevel":
                    {
                        ChangeScene(LevelToken.SurfTheGapLevelName);
                        break;
                    }
                case "LookOutFromAboveLevel":
                    {
                        ChangeScene(LevelToken.LookOutFromAboveLevelName);
                        break;
                    }
                case "ThatButtonDoesStuffLevel":
                    {
                        ChangeScene(LevelToken.ThatButtonDoesStuffLevelName);
                        break;
                    }
                case "HighVoltageLevel":
                    {
                        ChangeScene(LevelToken.HighVoltageLevelName);
                        break;
                    }
                case "SlinkyOnTheHuntLevel":
                    {
                        ChangeScene(LevelToken.SlinkyOnTheHuntLevelName);
                        break;
                    }
                case "StompThatRascalLevel":
                    {
                        ChangeScene(LevelToken.StompThatRascalLevelName);
                        break;
                    }
                case "FallingHelpersLevel":
                    {
                        ChangeScene(LevelToken.FallingHelpersLevelName);
                        break;
                    }
                case "UpsideDownPyramidLevel":
                    {
                        ChangeScene(LevelToken.UpsideDownPyramidLevelSceneName);
                        break;
                    }
                case "StaircaseLevel":
                case "StairCaseLevel":
                {
                    ChangeScene(LevelToken.StaircaseLevelName);
                    break;
                }
                case "CogLevel":
                    {
                        ChangeScene(LevelToken.CogLevelName);
                        break;
                    }
                case "ElevatorLevel":
                    {
                        ChangeScene(LevelToken.ElevatorLevelName);
                        break;
                    }
                case "DoubleSwitchLevel":
                    {
                        ChangeScene(LevelToken.DoubleSwitchLevelName);
                        break;
                    }
            }
        }

        /**************************
        * Helper Methods
        * ***********************/
        private void CreateDefaultSettings()
        {
            // Used when no settings file exists or the file cannot be read.
            userSettings = new UserSettings() { SoundEffectsVolume = 1.0f, MusicVolume = 0.7f };
        }

        private void LoadBackgroundMusic()
        {
            // The music volume comes from the settings, so they are loaded first if nothing has
            // loaded them yet.
            if (UserSettings == null)
            {
                LoadUserSettings();
            }

            if (backGroundMusicTracks == null)
            {
                // The four sources are made once and reused. Each gets the clip whose resource
                // name is the track format filled with its index, 0 to 3, and is set to loop.
                backGroundMusicTracks = new AudioSource[4];
                for (int index = 0; index < backGroundMusicTracks.Length; index++)
                {
                    backGroundMusicTracks[index] = this.gameObject.AddComponent<AudioSource>();
                    string filename = string.Format(LevelToken.MusicTrackFormat, index);
                    AudioClip newClip = Resources.Load<AudioClip>(filename);
                    backGroundMusicTracks[index].clip = newClip;
                    backGroundMusicTracks[index].loop = true;
                    backGroundMusicTracks[index].volume = UserSettings.MusicVolume;
                }
            }
        }

        public void DisplayAd()
        {
            ShowAdPlacementContent ad = null;
            // A missing placement, or one that is not a show-ad placement, is treated like a
            // failed ad.
            ad = Monetization.GetPlacementContent(AdToken.rewardVideo) as ShowAdPlacementContent;

            if (ad == null)
            {
                HandleShowResult(ShowResult.Failed);
            }
            else
            {
                ad.Show(HandleShowResult);
            }
        }


        /// <summary>
        /// Only a finished ad continues play. The never-ending level gets one life and rebuilds the
        /// current cube group in place, while other levels get three lives and reload the same
        /// level as a retry; a skipped or failed ad returns to the main menu.
        /// </summary>
        void HandleShowResult(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    if (CurrentLevel.LevelType == LevelType.NeverEnding)
                    {
                        Lives = 1;
                        LevelHud.ActivateLiveGameLevelHud();
                        (CurrentLevel as NeverEndingVortexLevelController).RebuildCurrentCubeGroupAndRespawnJumper();
                    }
                    else
                    {
                        Lives = 3;
                        AdvanceToTheNextLevel(true);
                    }
                    break;
                case ShowResult.Skipped:
                case ShowResult.Failed:
                    ChangeScene(LevelToken.MainMenuScene);
                    break;
            }
        }

        public void PlayButtonSound()
        {
            // buttonSound is null when the manager's GameObject had no AudioSource other than the
            // music tracks when Start ran.
            if(buttonSound != null)
            {
                PlayAudio(buttonSound, 1.0f);
            }
        }
    }
}
