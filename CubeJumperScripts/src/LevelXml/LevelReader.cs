/*
 * Loads level and theme definitions from text assets under Resources and deserializes them with
 * XmlSerializer. Levels go through GetSerializer, which reads the x, y and z fields of Vector3 as
 * XML attributes. Themes use a serializer with no overrides. Both readers expect their asset to
 * exist. Both return null when the root does not deserialize to the expected list type.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using CubeJumper.Scripts.Theme;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.LevelXml
{
    public class LevelReader
    {
        public List<Level> ReadLevels()
        {
            var textAsset = Resources.Load(LevelToken.LevelDefinitionsFilePath) as TextAsset;
            
            using (var memoryStream = new MemoryStream(textAsset.bytes))
            {
                var serializer = GetSerializer();
                // The as cast gives null instead of throwing if the document does not produce a
                // List of Level.
                var levels = serializer.Deserialize(memoryStream) as List<Level>;
                return levels;
            }
        }

        public List<GenericTheme> ReadThemes()
        {
            var themeTextAsset = Resources.Load(LevelToken.ThemeDefinitionsFilePath) as TextAsset;

            using (var memoryStream = new MemoryStream(themeTextAsset.bytes))
            {
                // Built without the Vector3 overrides that GetSerializer applies to levels.
                var serializer = new XmlSerializer(typeof(List<GenericTheme>));
                return serializer.Deserialize(memoryStream) as List<GenericTheme>;
            }  
        }
        
        public static XmlSerializer GetSerializer()
        {
            // For example, a spawn point is read from an element such as JumperSpawnPoint x="0"
            // y="1" z="2", not from child elements.
            var xAttribute = new XmlAttributes{XmlAttribute = new XmlAttributeAttribute("x")};
            var yAttribute = new XmlAttributes{XmlAttribute = new XmlAttributeAttribute("y")};
            var zAttribute = new XmlAttributes{XmlAttribute = new XmlAttributeAttribute("z")};
            
            var attributeOverrides = new XmlAttributeOverrides();
            // The overrides apply to every Vector3 anywhere in the level graph, including platform
            // positions and path handles.
            attributeOverrides.Add(typeof(Vector3), "x", xAttribute);
            attributeOverrides.Add(typeof(Vector3), "y", yAttribute);
            attributeOverrides.Add(typeof(Vector3), "z", zAttribute);

            // A new serializer is built on each call; ReadLevels calls it once per read.
            return new XmlSerializer(typeof(List<Level>), attributeOverrides);
        }
    }
}
