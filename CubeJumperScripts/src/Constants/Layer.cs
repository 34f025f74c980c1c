/*
 * Layer numbers are set explicitly, so each name keeps its index whatever order it is declared in.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum Layer
    {
        Jumper = 10,
        FlyingCube = 13,
        BombCube = 14,
        BlackholeSingularityPlane = 16
    }
}
