/*
 * Power-up kinds, with None meaning no power-up is present.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum PowerUpType
    {
        None,
        Bomb,
        TimeWarp,
        Firework
    }
}
