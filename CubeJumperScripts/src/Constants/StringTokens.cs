/*
 * Scene, tag, settings file and input axis names. MainMenuSceneName and MainCameraName hold the
 * same text as the matching constants in LevelToken.
 */
namespace CubeJumper.Scripts.Constants
{
    public class StringTokens
    {
 
        public const string MainMenuSceneName = "MainMenu";
        public const string SettingsSceneName = "Settings";
        public const string LevelOneSceneName = "LevelOne";
        public const string LevelTwoSceneName = "LevelTwo";
        public const string StartingCubeTag = "StartingCube";
        public const string MainCameraName = "Main Camera";
        public const string SettingsFileName = "UserSettings.xml";

        /// <summary>
        /// Both joystick axes read the mouse axis names from the input settings.
        /// </summary>
        public const string JoyStickXAxisName = "Mouse X";
        public const string JoyStickYAxisName = "Mouse Y";


        //Scenes
        public static string[] LevelSceneNames = new string[] { LevelOneSceneName, LevelTwoSceneName };
    }
}
