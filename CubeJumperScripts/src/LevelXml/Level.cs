/*
 * Abstract base of every level definition read from the level XML. The sixteen XmlInclude
 * attributes name the concrete subclasses the serializer will accept, so a new subclass must be
 * listed there to be read. It carries the camera pan path and rotations, titles, spawn point,
 * theme and optional setups for slinky, electrons and the floating bomber. LevelType comes from
 * each subclass and is never stored in XML.
 */
using System;
using System.Xml.Serialization;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Theme;
using UnityEngine;

namespace CubeJumper.Scripts.LevelXml
{
    [Serializable]
    [XmlInclude(typeof(WatchYourStepLevel))]
    [XmlInclude(typeof(UpsideDownPyramidLevel))]
    [XmlInclude(typeof(StaircaseLevel))]
    [XmlInclude(typeof(CogLevel))]
    [XmlInclude(typeof(ElevatorLevel))]
    [XmlInclude(typeof(TapAndMoveLevel))]
    [XmlInclude(typeof(NeverEndingLevel))]
    [XmlInclude(typeof(LeapOfFaithLevel))]
    [XmlInclude(typeof(SurfTheGapLevel))]
    [XmlInclude(typeof(LookOutFromAboveLevel))]
    [XmlInclude(typeof(ThatButtonDoesStuffLevel))]
    [XmlInclude(typeof(HighVoltageLevel))]
    [XmlInclude(typeof(SlinkyOnTheHuntLevel))]
    [XmlInclude(typeof(StompThatRascalLevel))]
    [XmlInclude(typeof(FallingHelpersLevel))]
    [XmlInclude(typeof(DoubleSwitchLevel))]
    public abstract class Level
    {
        public int Number { get; set;  }
        /// <summary>
        /// Like every Vector3 in a level, each point is written with x, y and z attributes because
        /// of the overrides in LevelReader.GetSerializer.
        /// </summary>
        public Vector3[] CameraPanPath { get; set; }
        public Vector3 CameraPanStartRotation { get; set; }
        public Vector3 CameraPanEndRotation { get; set; }
        public string CameraPanTitle { get; set; }
        public string SubTitle { get; set; }
        public Vector3 JumperSpawnPoint { get; set; }
        public int ThemeId { get; set; }

        public GenericTheme GenericTheme { get; set; }
        public SlinkySetup Slinky { get; set; }
        public ElectronSetup Electron { get; set; }
        public FloatingBomberSetup FloatingBomber { get; set; }
        
        [XmlIgnore]
        public abstract LevelType LevelType { get; }

        public Level()
        {
            // Gives every level a default theme object; NeverEndingLevel clears it again in its
            // own constructor.
            GenericTheme = new GenericTheme();
        }
    }
}
