/*
 * XML definition for the look out from above level, which always reports the Training type.
 */
using System.Xml.Serialization;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.LevelXml
{
    public class LookOutFromAboveLevel : Level
    {
        [XmlIgnore]
        public override LevelType LevelType
        {
            get { return LevelType.Training; }
        }
    }
}
