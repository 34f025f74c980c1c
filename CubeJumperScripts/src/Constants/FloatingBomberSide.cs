/*
 * Which side, right or left, a floating bomber is on.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum FloatingBomberSide
    {
        Right,
        Left
    }
}
