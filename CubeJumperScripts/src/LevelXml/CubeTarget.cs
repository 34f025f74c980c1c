/*
 * Names one cube by its group name and its index within that group.
 */
using CubeJumper.Scripts.Cube;

namespace CubeJumper.Scripts.LevelXml
{
    public class CubeTarget
    {
        public string Group { get; set; }
        public int CubeIndex { get; set; }
    }
}
