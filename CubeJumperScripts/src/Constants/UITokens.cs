/*
 * Holds the object names, path values and display text that the game's UI code refers to by name.
 * The plain names must match the objects' names exactly, case included, and any typo shows up only
 * at run time. The Format constants are composite-format strings whose {0} and {1} placeholders
 * take the values to show.
 */
namespace CubeJumper.Scripts.Constants
{
    public class UITokens
    {
        public const string GameManagerName = "GameManager";
        public const string MenuJumperName = "MenuJumper";
        public const string StartButton = "StartButton";
        public const string NeverEndingLevelButtonName = "NeverEndingLevelButton";
        public const string SettingsButtonName = "SettingsButton";
        /// <summary>
        /// The value is the plural "LeaderboardsButton", while the constant name is singular.
        /// </summary>
        public const string LeaderBoardButtonName = "LeaderboardsButton";
        /// <summary>
        /// Object name containing a space, looked up as written.
        /// </summary>
        public const string ExitButton = "Exit Game"; 
        public const string LevelHudObjectName = "LevelHud";
        public const string ScoreTextElementName = "ScoreText";
        public const string LevelTextElementName = "LevelText";
        public const string ProgressTextElementName = "ProgressText";
        public const string MessageTextElementName = "MessageText";
        public const string MessageContainerElementName = "MessageContainer";
        public const string ContinueMessageBoxElementName = "ContinueMessageBox";
        public const string WatchAdNoButtonElementName = "WatchAdNoButton";
        public const string WatchAdYesButtonElementName = "WatchAdYesButton";
        public const string NextButtonElementName = "NextButton";
        /// <summary>
        /// Plain text with no placeholders, unlike the Format constants.
        /// </summary>
        public const string GamePausedText = "PAUSED";
        /// <summary>
        /// HUD text format; 120 gives "SCORE 120".
        /// </summary>
        public const string ScoreFormat = "SCORE {0}";
        public const string LevelFormat = "LEVEL {0}";
        /// <summary>
        /// Takes two arguments; 2 and 5 give "2/5 COMPLETED".
        /// </summary>
        public const string CompletedFormat = "{0}/{1} COMPLETED";
        /// <summary>
        /// The goal counts of 2 and 3 are fixed in these strings, so a changed level target must
        /// also change its text.
        /// </summary>
        public const string LeapOfFaithProgressFormat = "{0}/2 SPRINGBOARD JUMPS";
        public const string SurfTheGapProgressFormat =  "{0}/2 TRIPS MADE";
        public const string ThatButtonDoesStuffProgressFormat = "{0}/3 GROUPS REACHED";
        public const string StompThatRascalProgressFormat = "{0}/3 RASCALS STOMPED";
        public const string FallingHelpersProgressFormat  = "{0}/3 POWER UPS USED";
        /// <summary>
        /// One argument; 350 gives "TOTAL SCORE 350", and LevelScoreSumFormat works the same way.
        /// </summary>
        public const string TotalScoreSumFormat = "TOTAL SCORE {0}";
        public const string LevelScoreSumFormat = "LEVEL SCORE {0}";
        /// <summary>
        /// Shows two decimals; 0.5 gives "TIME SCALE: 0.50".
        /// </summary>
        public const string SpecialMessageTimeScaleFormat = "TIME SCALE: {0:0.00}";
        /// <summary>
        /// Only the count is shown, with no goal; 7 gives "7 COMPLETED".
        /// </summary>
        public const string NeverEndingCompletedFormat = "{0} COMPLETED";
        /// <summary>
        /// The index fills the suffix; 3 gives "SoundVolumeBar.3".
        /// </summary>
        public const string SoundVolumeBarNameFormat = "SoundVolumeBar.{0}";
        public const string IconQueueStartTransformName  = "Start";
        public const string IconQueueEndTransformName = "End";
        public const string ExtraLifeTokenPrefabPath = "ExtraLifeToken";
        public const string ExtraLifeQueueGameObjectName = "ExtraLifeQueue";
        /// <summary>
        /// A node index fills the suffix; 4 gives "Node.4".
        /// </summary>
        public const string IconQueueNodeTransformNameFormat = "Node.{0}"; 
        /// <summary>
        /// A folder path with the icon key as the suffix; 7 gives "TextModels/TextIcon.7".
        /// </summary>
        public const string TextIconPathFormat = "TextModels/TextIcon.{0}";
        public const string ExtraLifeExcessLifeCountName = "ExcessLifeCount";
        /// <summary>
        /// Node name for index -1, matching IconQueueNodeTransformNameFormat filled with -1.
        /// </summary>
        public const string  NegativeExtraLifeNode = "Node.-1";
        public const string BackdropWallsName  =  "BackdropWalls";
        public const string BackdropFloorName  =  "BackdropFloor";
        public const string MenuCubeName =  "MenuCube";
        /// <summary>
        /// 12 gives "FLIGHT LEVEL 12".
        /// </summary>
        public const string NeverEndingFlightLevelFormat = "FLIGHT LEVEL {0}";
        public const string CameraPanTitleName  =  "CameraPanTitle";
        public const string PauseButton = "PauseButton";
        public const string PlayButton = "PlayButton";
        /// <summary>
        /// Minutes then zero-padded seconds; 1 and 5 give "TIME 1:05".
        /// </summary>
        public const string TimeRemainingFormat =  "TIME {0}:{1:00}";
        /// <summary>
        /// 3 gives "LEVEL 3 COMPLETE".
        /// </summary>
        public const string IntermissionTitleFormat = "LEVEL {0} COMPLETE";
        public const string TimeExpiredText = "TIME EXPIRED!";
        public const string GameOverText = "GAME OVER";
        /// <summary>
        /// An audio name rather than display text, even though it sits among the UI strings.
        /// </summary>
        public const string JumpAudio = "Jump";
        /// <summary>
        /// Button captions in mixed case, unlike the upper-case HUD text.
        /// </summary>
        public const string MainMenuButtonText = "Main Menu";
        public const string RetryButtonText = "Retry";

    }
}
