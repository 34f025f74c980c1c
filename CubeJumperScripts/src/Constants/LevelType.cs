/*
 * Kind of level: training, standard, never-ending or the menu.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum LevelType
    {
        Training,
        Standard,
        NeverEnding,
        Menu
    }
}
