/*
 * Abstract base for platform setups; the XmlIncludes let a list of it hold springboard or
 * traveling setups.
 */
using System;
using System.Xml.Serialization;

namespace CubeJumper.Scripts.LevelXml
{
    [Serializable]
    [XmlInclude(typeof(SpringboardPlatformSetup))]
    [XmlInclude(typeof(TravelingPlatformSetup))]
    public abstract class RotationPlatformSetup
    {
    }
}
