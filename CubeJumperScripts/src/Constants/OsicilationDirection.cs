/*
 * Up is 1 and Down is -1, so casting a value gives a sign to multiply a movement by.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum OsicilationDirection
    {
        Up = 1,
        Down = -1
    }
}
