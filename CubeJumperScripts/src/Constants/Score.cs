/*
 * Points for each event: 25 for a stomp and for most explosions, 15 for an exploded rascal, and 5
 * for a pill.
 */
namespace CubeJumper.Scripts.Constants
{
    public class Score
    {
        public const int RascalStomp = 25;
        public const int SlinkyExplode = 25;
        public const int ElectronExplode = 25;
        public const int FloatingBomberExplode  = 25;
        public const int PillExplode = 5;
        public const int RascalExplode = 15;
    }
}
