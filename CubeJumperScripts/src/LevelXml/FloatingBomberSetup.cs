/*
 * Lists the cube positions the floating bomber must avoid, read from XML. ShotInterval and
 * RascalInterval are skipped by the serializer and must be set in code.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CubeJumper.Scripts.LevelXml
{
    public class FloatingBomberSetup
    {
        public List<InvalidBomberPosition> InvalidPositions;
        
        [XmlIgnore]
        public float ShotInterval { get; set; }
        [XmlIgnore]
        public int RascalInterval { get; set; }
        
        public FloatingBomberSetup()
        {
            // Starts as an empty list, so a level with no entries still has a list to read.
            InvalidPositions = new List<InvalidBomberPosition>();
        }
    }
}
