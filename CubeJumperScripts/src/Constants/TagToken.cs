/*
 * Tag names for combination writing surfaces and pyramid faces.
 */
namespace CubeJumper.Scripts.Constants
{
    public class TagToken
    {
        public const string CombinationWritingSurface = "CombinationWritingSurface";
        public const string PyramidFace = "PyramidFace";
    }
}
