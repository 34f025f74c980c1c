/*
 * Endless-mode level definition. Its constructor runs after the base one and clears the default
 * theme, so GenericTheme stays null unless the XML supplies one.
 */
using System.Xml.Serialization;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.LevelXml
{
    public class NeverEndingLevel : Level
    {
        public NeverEndingLevel()
        {
            GenericTheme = null;
        }
        
        [XmlIgnore]
        public override LevelType LevelType
        {
            get { return LevelType.NeverEnding; }
        }
    }
}
