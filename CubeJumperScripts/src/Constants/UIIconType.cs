/*
 * Kinds of icon the UI shows: an extra life or one of two instruction hints.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum UIIconType
    {
        ExtraLife,
        CubeInstruction,
        ArrowInstruction
    }
}
