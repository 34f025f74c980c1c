/*
 * Names each achievement the game can award; the achievements service takes these members to
 * unlock, increment or check one.
 */
namespace CubeJumper.Scripts.Constants
{
    public enum AchievementToken
    {
        AllTrainingLevels,
        FlipLikeABoss,
        FourCornersLevel,
        StaircaseLevel,
        CogLevel,
        ElevatorLevel,
        DoubleSwitchLevel,
        NotSoFastRascal,
        MileHighClub,
        DoYouEvenJump,
        SpawnSwan,
        EndItWithABang,
        WellThatWasMessy
    }
}
