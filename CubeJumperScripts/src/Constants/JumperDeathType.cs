/*
 * Kinds of jumper death that the game tells apart.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum JumperDeathType
    {
        RegularFall,
        Slinky,
        Electron,
        Pill
    }
}
