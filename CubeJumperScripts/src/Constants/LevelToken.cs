/*
 * Scene names for the main menu and the levels, plus object, resource and format strings used to
 * find the camera, the level structure, backdrop parts, platform pointers and music tracks.
 */
namespace CubeJumper.Scripts.Constants
{
	public class LevelToken
	{
        public const string MainMenuScene = "MainMenu";
        public const string TapAndMoveLevelName = "TapAndMoveLevel";
        public const string WatchYourStepLevelName = "WatchYourStepLevel";
        public const string UpsideDownPyramidLevelSceneName = "UpsideDownPyramidLevel";
        public const string StaircaseLevelName = "StaircaseLevel";
        /// <summary>
        /// StaircaseLevel and StairCaseLevel differ only in the case of one letter, so a
        /// case-sensitive comparison treats them as different names.
        /// </summary>
        public const string StaircaseDerpLevelName = "StairCaseLevel";
        public const string CogLevelName = "CogLevel";
        public const string ElevatorLevelName = "ElevatorLevel";
        public const string DoubleSwitchLevelName = "DoubleSwitchLevel";
        public const string NeverEndingLevelName = "NeverEndingLevel";
        public const string LeapOfFaithLevelName = "LeapOfFaithLevel";
        public const string SurfTheGapLevelName = "SurfTheGapLevel";
        public const string LookOutFromAboveLevelName = "LookOutFromAboveLevel";
        public const string ThatButtonDoesStuffLevelName = "ThatButtonDoesStuffLevel";
        public const string HighVoltageLevelName = "HighVoltageLevel";
        public const string SlinkyOnTheHuntLevelName = "SlinkyOnTheHuntLevel";
        public const string StompThatRascalLevelName = "StompThatRascalLevel";
        public const string FallingHelpersLevelName = "FallingHelpersLevel";
        public const string MainCameraName = "Main Camera";
        public const string StructureName = "LevelStructure";
        public const string LevelDefinitionsFilePath = "Levels";
        public const string ThemeDefinitionsFilePath = "Themes";
        public const string BackdropWallsGameObjectName = "BackdropWalls";
        /// <summary>
        /// Composite format strings for string.Format. With index 3, NeverEndingBackdropNameFormat
        /// gives BackdropWalls.3 and BackdropWallStringFormat gives Backdrop.3.
        /// </summary>
        public const string NeverEndingBackdropNameFormat = "BackdropWalls.{0}";
        public const string BackdropWallStringFormat = "Backdrop.{0}";
        public const string BackdropFloorGameObjectName = "BackdropFloor";
        public const string BackdropCeilingGameObjectName = "BackdropCeiling";
        public const string PlatformPointerResourceName = "PlatformPointer";
        public const string PlatformPointerNameFormat = "Pointer.{0}";
        /// <summary>
        /// Takes three arguments joined by dots, so Pointer, 2 and 5 give Pointer.2.5. Passing
        /// fewer than three arguments makes string.Format throw FormatException.
        /// </summary>
        public const string GroupPlatformPointerNameFormat = "{0}.{1}.{2}";
        /// <summary>
        /// With 1 this gives Track.1.
        /// </summary>
        public const string MusicTrackFormat = "Track.{0}";
    }
}
