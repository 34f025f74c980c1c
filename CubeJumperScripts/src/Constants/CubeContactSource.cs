/*
 * Tells what touched a cube: the jumper or a firework.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum CubeContactSource
    {
        Jumper,
        FireWork
    }
}
