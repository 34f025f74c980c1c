/*
 * Part kinds that make up a slinky: feet, spine, head or empty.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum SlinkyPartType
    {
        Feet,
        Spine,
        Head,
        Empty
    }
}
