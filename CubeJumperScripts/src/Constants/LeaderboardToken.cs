/*
 * Picks one of the two leaderboards: the standard game or the never-ending game.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum LeaderboardToken
    {
        StandardGame,
        NeverEndingGame
    }
}
