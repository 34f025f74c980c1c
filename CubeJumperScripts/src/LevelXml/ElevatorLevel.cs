/*
 * XML definition for the elevator level; it is always the Standard type, which is set in code and
 * skipped by the serializer.
 */
using System.Xml.Serialization;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using UnityEngine;

namespace CubeJumper.Scripts.LevelXml
{
    public class ElevatorLevel : Level
    {
        [XmlIgnore]
        public override LevelType LevelType
        {
            get { return LevelType.Standard; }
        }
    }
}
