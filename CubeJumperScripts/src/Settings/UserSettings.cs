/*
 * Holds the sound-effect volume, music volume and number of training levels completed as
 * read-write properties over private fields. No range or sign checks are made, so any value stored
 * is returned unchanged.
 */
using System.Xml.Serialization;
using CubeJumper.Scripts.Services;

namespace CubeJumper.Scripts.Settings
{
    public class UserSettings
    {
        private float soundEffectsVolume;
        private float musicVolume;
        private int trainingLevelsComplete;

        public float SoundEffectsVolume
        {
            get { return soundEffectsVolume;}
            set { soundEffectsVolume = value; }
        }

        public float MusicVolume
        {
            get { return musicVolume; }
            set { musicVolume = value; }
        }

        public int TrainingLevelComplete
        {
            get { return trainingLevelsComplete; }
            set { trainingLevelsComplete = value; }
        }
    }
}
