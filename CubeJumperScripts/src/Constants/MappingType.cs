/*
 * Corner choices for a mapping, with None meaning no corner.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum MappingType
    {
        None,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
