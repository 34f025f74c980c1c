/*
 * The two kinds of rotation platform: traveling or springboard.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum RotationPlatformType
    {
        Traveling,
        Springboard,
    }
}
