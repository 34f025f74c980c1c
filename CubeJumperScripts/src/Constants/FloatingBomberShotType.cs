/*
 * Defines three shot kinds as plain enum values numbered 0, 1 and 2.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum FloatingBomberShotType
    {
        Pill,
        Rascal,
        CubeDestroyer
    }
}
