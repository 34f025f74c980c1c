/*
 * One cube position excluded for the floating bomber, given by group name and cube index.
 */
using System.Xml.Serialization;

namespace CubeJumper.Scripts.LevelXml
{
    public class InvalidBomberPosition
    {
        public string GroupName;
        public int Index;
    }
}
