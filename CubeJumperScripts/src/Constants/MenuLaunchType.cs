/*
 * The mode the menu launched the game in, including a debug launch.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum MenuLaunchType
    {
        Debug,
        Training,
        Standard,
        NeverEnding
    }
}
