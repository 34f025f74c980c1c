/*
 * Contract for the achievements service: user sign-in, incremental and one-shot achievements,
 * unlock checks, leaderboard scores, and showing the achievement and leaderboard screens.
 */
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Services
{
    public interface IAchievementsService
    {
        /// <summary>
        /// Counter that callers read and write as it moves toward DoYouEvenJumpStepsTarget.
        /// </summary>
        int DoYouEvenJumpSteps
        { get; set; }

        int DoYouEvenJumpStepsTarget
        { get; }

        bool IsSignedIn
        { get; }

        int MileHighClubTarget
        { get; }

        void AuthenticateUser();

        void IncrementAchievement(AchievementToken achievement, int step);

        void UnlockAchievement(AchievementToken achievement);

        bool CheckIfAchievementIsUnlocked(AchievementToken achievement);

        void AddScoreToLeaderBoard(LeaderboardToken leaderboard, int score);

        void ShowLeaderboardsUI();

        void ShowAchievementsUI();
    }
}
