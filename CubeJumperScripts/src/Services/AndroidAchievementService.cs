/*
 * Reports achievements and leaderboard scores to Google Play Games through Unity's Social API, and
 * keeps a local record of which achievements are unlocked. Each AchievementToken or
 * LeaderboardToken maps to a fixed id string. Unlocking maps token to id, and loading maps id back
 * to token. AuthenticateUser must run first: when sign-in succeeds, achievements are loaded from
 * the service, which fills the unlocked cache and seeds the DoYouEvenJump progress offset that
 * IncrementAchievement subtracts. While the user is signed out, CheckIfAchievementIsUnlocked
 * answers true for every achievement.
 */
using System;
using CubeJumper.Scripts.Constants;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using CubeJumper.Scripts.Services;
using DormeNix.Common.GameManager;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace CubeJumper.Scripts.Services
{
    public class AndroidAchievementService : MonoBehaviour, IAchievementsService
    {
        private const string NeverEndingHighScoreToken = "LEADERBOARD_ID_NEVER_ENDING_HIGH_SCORE";
        private const string StandardGameHighScoreToken = "LEADERBOARD_ID_STANDARD_HIGH_SCORE";
        private const string FlipLikeABossToken = "ACHIEVEMENT_ID_FLIP_LIKE_A_BOSS";
        private const string DoYouEvenJumpBroToken = "ACHIEVEMENT_ID_DO_YOU_EVEN_JUMP";
        private const string AllTrainingLevelsToken = "ACHIEVEMENT_ID_ALL_TRAINING_LEVELS";
        private const string MileHighClub = "ACHIEVEMENT_ID_MILE_HIGH_CLUB";

        private const string NotSoFastRascal = "ACHIEVEMENT_ID_NOT_SO_FAST_RASCAL";
        private const string FourCornersLevelToken = "ACHIEVEMENT_ID_FOUR_CORNERS_LEVEL";
        private const string StaircaseLevelToken = "ACHIEVEMENT_ID_STAIRCASE_LEVEL";
        private const string CogLevelToken = "ACHIEVEMENT_ID_COG_LEVEL";
        private const string ElevatorLevelToken = "ACHIEVEMENT_ID_ELEVATOR_LEVEL";
        private const string DoubleSwitchLevelToken = "ACHIEVEMENT_ID_DOUBLE_SWITCH_LEVEL";
        private const string SpawnSwanToken = "ACHIEVEMENT_ID_SPAWN_SWAN";
        private const string EndItWithABang = "ACHIEVEMENT_ID_END_IT_WITH_A_BANG";
        private const string WellThatWasMessy = "ACHIEVEMENT_ID_WELL_THAT_WAS_MESSY";

        [SerializeField] private int debugMileHighTarget;
        [SerializeField] private int debugDoYouEvenJumpTarget;

        /// <summary>
        /// Unlocked flag per achievement, indexed by the AchievementToken's integer value. It is
        /// sized in Awake to the number of enum names, so the enum values must run from 0 upward
        /// without gaps.
        /// </summary>
        private bool[] hasBeenUnlocked;

        public int DoYouEvenJumpSteps { get; set; }
        public int DoYouEvenJumpStepsTarget
        {
            get
            {
                // Awake sets the debug field to -1, so the target is 20000 unless the field is
                // later set to 0 or more.
                return debugDoYouEvenJumpTarget > -1 ? debugDoYouEvenJumpTarget : 20000;
            }
        }

        public int MileHighClubTarget
        {
            get
            {
                // As with the jump target: Awake forces -1, so this yields 394 unless the debug
                // field is set to 0 or more afterwards.
                return debugMileHighTarget > -1 ? debugMileHighTarget : 394;
            }
        }

        public bool IsSignedIn { get; private set; }

        private bool hasClientBeenInitialized;
        /// <summary>
        /// Running total already reported for DoYouEvenJump, in the same units as the step passed
        /// to IncrementAchievement. It is seeded from the service's percent when achievements load.
        /// </summary>
        private int doYouEvenJumpOffset;

        #region MonoBehaviour

        private void Awake()
        {
            debugDoYouEvenJumpTarget = -1;
            debugMileHighTarget = -1;
            // Awake overwrites any serialized debug values, so the inspector values never reach
            // the target getters.
            hasBeenUnlocked = new bool[Enum.GetNames(typeof(AchievementToken)).Length];
        }

        #endregion

        #region IAchievementsService

        /// <summary>
        /// Safe to call repeatedly: the Play Games platform is configured and activated once per
        /// instance, and authentication is only retried while not signed in. The result arrives
        /// later in OnAuthenticationAttemptComplete.
        /// </summary>
        public void AuthenticateUser()
        {
            if (hasClientBeenInitialized == false)
            {
                PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                    .Build();
                PlayGamesPlatform.InitializeInstance(config);
                PlayGamesPlatform.Activate();
                hasClientBeenInitialized = true;
            }

            if (IsSignedIn == false)
            {
                Social.localUser.Authenticate(OnAuthenticationAttemptComplete);
            }
        }

        /// <summary>
        /// Only AllTrainingLevels and DoYouEvenJump get an id here. For DoYouEvenJump, step is a
        /// running total: the part above the offset is halved with integer division before sending.
        /// Example: offset 10000, step 10007 gives 7, then 3 is sent and the offset becomes 10006.
        /// </summary>
        public void IncrementAchievement(AchievementToken achievement, int step)
        {
            string key = string.Empty;
            switch (achievement)
            {
                case AchievementToken.AllTrainingLevels:
                    key = AllTrainingLevelsToken;
                    break;
                case AchievementToken.DoYouEvenJump:
                    key = DoYouEvenJumpBroToken;
                    step -= doYouEvenJumpOffset;
                    step /= 2;
                    // The offset moves on by the steps sent, so an odd step left over is sent
                    // with the next report.
                    doYouEvenJumpOffset += step * 2;
                    break;
            }

            // The completion callback is empty, so a failed increment is neither retried nor
            // recorded.
            PlayGamesPlatform.Instance.IncrementAchievement(key, step, (wasSuccess) =>
            {

            });
        }

        /// <summary>
        /// Marks an achievement fully complete by reporting 100 percent. Tokens with no case leave
        /// the key empty and nothing is sent.
        /// </summary>
        public void UnlockAchievement(AchievementToken achievement)
        {
            string key = string.Empty;
            switch (achievement)
            {
                case AchievementToken.AllTrainingLevels:
                    key = AllTrainingLevelsToken;
                    break;
                case AchievementToken.FourCornersLevel:
                    key = FourCornersLevelToken;
                    break;
                case AchievementToken.StaircaseLevel:
                    key = StaircaseLevelToken;
                    break;
                case AchievementToken.CogLevel:
                    key = CogLevelToken;
                    break;
                case AchievementToken.ElevatorLevel:
                    key = ElevatorLevelToken;
                    break;
                case AchievementToken.DoubleSwitchLevel:
                    key = DoubleSwitchLevelToken;
                    break;
                case AchievementToken.NotSoFastRascal:
                    key = NotSoFastRascal;
                    break;
                case AchievementToken.FlipLikeABoss:
                    key = FlipLikeABossToken;
                    break;
                case AchievementToken.MileHighClub:
                    key = MileHighClub;
                    break;
                case AchievementToken.DoYouEvenJump:
                    key = DoYouEvenJumpBroToken;
                    break;
                case AchievementToken.SpawnSwan:
                    key = SpawnSwanToken;
                    break;
                case AchievementToken.EndItWithABang:
                    key = EndItWithABang;
                    break;
                case AchievementToken.WellThatWasMessy:
                    key = WellThatWasMessy;
                    break;
            }

            if (key.Length > 0)
            {
                Social.ReportProgress(key, 100f, (wasSucces) =>
                {
                    // The cache takes the report's outcome, so a failed report sets the flag back
                    // to false even if it was true before.
                    hasBeenUnlocked[(int) achievement] = wasSucces;
                });
            }
        }

        public bool CheckIfAchievementIsUnlocked(AchievementToken achievement)
        {
            // Reads only the local cache, which is filled by OnLoadAchievementsComplete and
            // UnlockAchievement; no call goes to the service.
            return IsSignedIn ? hasBeenUnlocked[(int) achievement] : true;
        }

        public void AddScoreToLeaderBoard(LeaderboardToken leaderboard, int score)
        {
            string token = string.Empty;
            // Any leaderboard token other than StandardGame is sent to the never-ending board. The
            // result callback is ignored.
            if (leaderboard == LeaderboardToken.StandardGame)
            {
                token = StandardGameHighScoreToken;
            }
            else
            {
                token = NeverEndingHighScoreToken;
            }

            Social.ReportScore(score, token, (success) =>
            {

            });
        }

        public void ShowLeaderboardsUI()
        {
            Social.ShowLeaderboardUI();
        }

        public void ShowAchievementsUI()
        {
            Social.ShowAchievementsUI();
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// On success, loads achievements straight away so the unlocked cache matches the service.
        /// On failure, IsSignedIn stays false and every achievement reads as unlocked.
        /// </summary>
        private void OnAuthenticationAttemptComplete(bool wasSuccess)
        {
            IsSignedIn = wasSuccess;
            if (IsSignedIn == true)
            {
                Social.LoadAchievements(OnLoadAchievementsComplete);
            }
        }

        private void OnLoadAchievementsComplete(IAchievement[] achievements)
        {
            for (int i = 0; i < achievements.Length; i++)
            {
                IAchievement achievement = achievements[i];
                // Ids with no matching case are skipped.
                AchievementToken token;
                switch (achievement.id)
                {
                    case DoYouEvenJumpBroToken:
                        token = AchievementToken.DoYouEvenJump;
                        // Converts the service's percent back into jump steps. Example: 12.5
                        // percent of the 20000 target gives 2500, which also becomes the offset
                        // that later increments are measured from.
                        DoYouEvenJumpSteps =
                            Convert.ToInt32(Math.Round((achievement.percentCompleted * 0.01) * DoYouEvenJumpStepsTarget));
                        doYouEvenJumpOffset = DoYouEvenJumpSteps;
                        break;
                    case FlipLikeABossToken:
                        token = AchievementToken.FlipLikeABoss;
                        break;
                    case AllTrainingLevelsToken:
                        token = AchievementToken.AllTrainingLevels;
                        break;
                    case MileHighClub:
                        token = AchievementToken.MileHighClub;
                        break;
                    case NotSoFastRascal:
                        token = AchievementToken.NotSoFastRascal;
                        break;
                    case FourCornersLevelToken:
                        token = AchievementToken.FourCornersLevel;
                        break;
                    case StaircaseLevelToken:
                        token = AchievementToken.StaircaseLevel;
                        break;
                    case CogLevelToken:
                        token = AchievementToken.CogLevel;
                        break;
                    case ElevatorLevelToken:
                        token = AchievementToken.ElevatorLevel;
                        break;
                    case DoubleSwitchLevelToken:
                        token = AchievementToken.DoubleSwitchLevel;
                        break;
                    case SpawnSwanToken:
                        token = AchievementToken.SpawnSwan;
                        break;
                    case EndItWithABang:
                        token = AchievementToken.EndItWithABang;
                        break;
                    case WellThatWasMessy:
                        token = AchievementToken.WellThatWasMessy;
                        break;
                    default:
                        continue;
                }

                // Takes the service's completed state, overwriting any earlier local value for
                // that token.
                hasBeenUnlocked[(int) token] = achievement.completed;
            }
        }

        #endregion
    }
}
