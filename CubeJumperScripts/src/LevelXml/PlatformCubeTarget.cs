/*
 * A cube target that also carries a mapping type, used in platform target lists.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;

namespace CubeJumper.Scripts.LevelXml
{
    public class PlatformCubeTarget : CubeTarget
    {
        public MappingType Mapping { get; set; }
    }
}
