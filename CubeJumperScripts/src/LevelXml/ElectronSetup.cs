/*
 * Electron settings read from level XML: a difficulty value and a seed count.
 */
namespace CubeJumper.Scripts.LevelXml
{
    public class ElectronSetup
    {
        public float Difficulty;
        public int SeedCount;
    }
}
