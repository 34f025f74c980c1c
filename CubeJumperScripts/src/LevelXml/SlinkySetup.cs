/*
 * Slinky settings as a list of group connections, created empty so that levels without any still
 * have a list.
 */
using System.Collections.Generic;

namespace CubeJumper.Scripts.LevelXml
{
    public class SlinkySetup
    {
        public SlinkySetup()
        {
            GroupConnections = new List<SlinkyGroupConnection>();
        }

        public List<SlinkyGroupConnection> GroupConnections { get; set; } 
    }

}
