/*
 * One slinky connection, given as a list of cube targets that starts empty.
 */
using System.Collections.Generic;
using CubeJumper.Scripts.Cube;

namespace CubeJumper.Scripts.LevelXml
{
    public class SlinkyGroupConnection
    {
        public SlinkyGroupConnection()
        {
            Connection = new List<CubeTarget>();
        }

        public List<CubeTarget> Connection { get; set; } 
    }

}
