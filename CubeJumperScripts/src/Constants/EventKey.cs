/*
 * Integer event identifiers. Each value is distinct, so a new event needs an unused number.
 */
namespace CubeJumper.Scripts.Constants
{
    public class EventKey
    {
        public const int PauseEvent = 1;
        public const int UnPauseEvent = 2;
        public const int TrainingLevelCountChangedEvent = 3;
        public const int FireworkPieceLandedEvent = 4;
    }
}
