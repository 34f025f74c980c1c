/*
 * Drives the end-of-level statistics panel. Each time the panel is enabled it zeroes the rows and
 * shapes the layout and button texts for the current level type. It then starts a coroutine that
 * counts up the level scores and then the running totals, with random tick sounds. OnGameOver must
 * be called before the panel is activated, since OnEnable reads the flag it sets. The next-level
 * button either advances, passing the retry flag, or, after game over, takes the quit path, which
 * posts to a leaderboard and returns to the main menu.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CubeJumper.Scripts.Constants;
using DormeNix.Common.GameManager;

namespace CubeJumper.Scripts.UI
{
    public class IntermissionViewModel : MonoBehaviour
    {
        [SerializeField] private StatisticsRow headerRow;
        [SerializeField] private StatisticsRow cubesCompletedRow;
        [SerializeField] private StatisticsRow enemiesExplodedRow;
        [SerializeField] private StatisticsRow rascalsStompedRow;
        [SerializeField] private StatisticsRow timeBonusRow;
        [SerializeField] private GameObject watchAdDialog;
        [SerializeField] private Text totalScoreSumText;
        [SerializeField] private Text levelScoreSumText;
        [SerializeField] private GameObject quitButton;
        public Text LevelCompleteTitle;
        public Text NextLevelButtonText;
        public AudioSource[] AudioSources;

        /// <summary>
        /// Target font size for every score cell, read from the time-bonus row's level column when
        /// the panel is enabled; the count-up coroutines grow fonts from 0 to this.
        /// </summary>
        private int fontSizeStart;
        private bool isGameOver;
        /// <summary>
        /// Set when a standard level ended with its time run out, and passed to
        /// AdvanceToTheNextLevel as its retry argument.
        /// </summary>
        private bool isRetry;

        private void OnEnable()
        {
            var gameManager = GameManagerController<CubeJumperGameManager>.Instance;

            this.totalScoreSumText.text = string.Format(UITokens.TotalScoreSumFormat, 0);
            this.levelScoreSumText.text = string.Format(UITokens.LevelScoreSumFormat, 0);

            this.cubesCompletedRow.TotalScore = 0;
            this.enemiesExplodedRow.TotalScore = 0;
            this.rascalsStompedRow.TotalScore = 0;
            this.timeBonusRow.TotalScore = 0;

            // Must be read before the next lines zero the font sizes, otherwise the target would
            // be 0 and no score would ever become visible.
            this.fontSizeStart = this.timeBonusRow.LevelScoreFontSize;

            this.timeBonusRow.LevelScoreFontSize = 0;
            this.rascalsStompedRow.LevelScoreFontSize = 0;
            this.enemiesExplodedRow.LevelScoreFontSize = 0;
            this.cubesCompletedRow.LevelScoreFontSize = 0;

            this.timeBonusRow.TotalScoreFontSize = 0;
            this.rascalsStompedRow.TotalScoreFontSize = 0;
            this.enemiesExplodedRow.TotalScoreFontSize = 0;
            this.cubesCompletedRow.TotalScoreFontSize = 0;

            // The rascal row is hidden for levels that do not allow rascals.
            if (!gameManager.CurrentLevel.IsRascalAllowed)
            {
                this.rascalsStompedRow.gameObject.SetActive(false);
            }

            switch (gameManager.CurrentLevel.LevelType)
            {
                case LevelType.Standard:
                    // A remaining time of zero or less means the clock ran out: the time bonus is
                    // zeroed and the button becomes a retry.
                    if (gameManager.CurrentLevel.TimeRemaining <= 0)
                    {
                        this.LevelCompleteTitle.text = UITokens.TimeExpiredText;
                        this.timeBonusRow.TotalScore = 0;
                        this.NextLevelButtonText.text = UITokens.RetryButtonText;

                        this.isRetry = true;
                    }
                    else
                    {
                        this.LevelCompleteTitle.text = string.Format(UITokens.IntermissionTitleFormat, GameManagerController<CubeJumperGameManager>.Instance.CurrentLevelNumber);
                        // The achievement is unlocked only when the level's final cube contact
                        // came from a firework, the player is signed in and it is not unlocked
                        // yet.
                        if (gameManager.LastCubeContactSource == CubeContactSource.FireWork && gameManager.AchievementsService.IsSignedIn && !gameManager.AchievementsService.CheckIfAchievementIsUnlocked(AchievementToken.EndItWithABang))
                        {
                            gameManager.AchievementsService.UnlockAchievement(AchievementToken.EndItWithABang);
                        }
                    }

                    break;
                // Never-ending runs show only the total column and total sum, under the game-over
                // title.
                case LevelType.NeverEnding:
                    this.timeBonusRow.gameObject.SetActive(false);
                    this.LevelCompleteTitle.text = UITokens.GameOverText;
                    this.levelScoreSumText.gameObject.SetActive(false);
                    this.headerRow.IsLevelScoreEnabled = false;
                    this.cubesCompletedRow.IsLevelScoreEnabled = false;
                    this.enemiesExplodedRow.IsLevelScoreEnabled = false;
                    this.rascalsStompedRow.IsLevelScoreEnabled = false;

                    break;
                case LevelType.Training:
                    this.timeBonusRow.gameObject.SetActive(false);
                    this.totalScoreSumText.gameObject.SetActive(false);
                    this.levelScoreSumText.gameObject.SetActive(false);
                    this.headerRow.IsLevelScoreEnabled = false;
                    this.cubesCompletedRow.IsLevelScoreEnabled = false;
                    this.enemiesExplodedRow.IsLevelScoreEnabled = false;
                    this.rascalsStompedRow.IsLevelScoreEnabled = false;

                    // For training levels below 10 (e.g. level 9) the enemies row is hidden; from
                    // level 10 on, the button leads to the main menu and the quit button is
                    // removed.
                    if (gameManager.CurrentLevelNumber < 10)
                    {
                        this.enemiesExplodedRow.gameObject.SetActive(false);
                    }
                    else
                    {
                        this.NextLevelButtonText.text = UITokens.MainMenuButtonText;
                        this.quitButton.SetActive(false);
                    }

                    break;
            }

            // OnGameOver runs before the panel is shown, so its screen is set after the level type's.
            if (this.isGameOver)
            {
                this.LevelCompleteTitle.text = UITokens.GameOverText;
                this.NextLevelButtonText.text = UITokens.MainMenuButtonText;
            }

            this.StartCoroutine(this.PopulateScores());
        }

        public void OnDisable()
        {
            // Stops PopulateScores and every row count-up it started, since all run on this
            // behaviour, then silences any tick still playing.
            this.StopAllCoroutines();
            for (var i = 0; i < this.AudioSources.Length; i++)
            {
                if (this.AudioSources[i].isPlaying)
                {
                    this.AudioSources[i].Stop();
                }
            }
        }

        /// <summary>
        /// Replaces this panel with the watch-ad dialog.
        /// </summary>
        public void OnOutOfLives()
        {
            this.watchAdDialog.SetActive(true);
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only sets state; the game-over title is applied by OnEnable, so this has to run before
        /// the panel is activated.
        /// </summary>
        public void OnGameOver()
        {
            this.quitButton.SetActive(false);
            this.NextLevelButtonText.text = UITokens.MainMenuButtonText;
            this.isGameOver = true;
        }

        public void OnNextLevelButtonClick()
        {
            if (this.isGameOver)
            {
                // After game over the button acts as quit, so the leaderboard score is still
                // posted.
                this.OnQuitButtonClick();
            }
            else
            {
                GameManagerController<CubeJumperGameManager>.Instance.AdvanceToTheNextLevel(this.isRetry);
            }
        }

        public void OnQuitButtonClick()
        {
            var gameManager = GameManagerController<CubeJumperGameManager>.Instance;

            // Scores are posted only for non-training levels with a signed-in player: standard
            // games post the cumulative total, never-ending games post the current level's score.
            if (gameManager.CurrentLevel.LevelType != LevelType.Training && gameManager.AchievementsService.IsSignedIn)
            {
                var leaderBoardToken = LeaderboardToken.StandardGame;
                var scoreValue = gameManager.TotalScore.GetTotalScore();
                if (gameManager.CurrentLevel.LevelType == LevelType.NeverEnding)
                {
                    leaderBoardToken = LeaderboardToken.NeverEndingGame;
                    scoreValue = gameManager.CurrentLevel.LevelScore.GetTotalScore();
                }

                gameManager.AchievementsService.AddScoreToLeaderBoard(leaderBoardToken, scoreValue);
            }

            gameManager.ResetTimeScale();
            gameManager.ChangeScene(LevelToken.MainMenuScene);
        }

        private IEnumerator PopulateScores()
        {
            var level = GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelScore;
            // Score totals before this level, via the score type's subtraction; if the cumulative
            // cubes are 30 and this level's are 12, the total column counts from 18 to 30.
            var preTotal = GameManagerController<CubeJumperGameManager>.Instance.TotalScore - level;
            var total = GameManagerController<CubeJumperGameManager>.Instance.TotalScore;
            // Standard levels animate in two phases. First the level column counts from 0 over 1
            // to 2 s per row. After a 2 to 2.5 s wait the level sum appears and the total column
            // counts from the pre-level totals to the new totals, followed after another wait by
            // the total sum. Each wait is no shorter than any row's count time.
            if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.Standard)
            {
                this.StartCoroutine(this.LevelScoreGen(0, level.TotalCompletedCubeCount, this.cubesCompletedRow, this.rnd(1, 2)));
                this.StartCoroutine(this.LevelScoreGen(0, level.GetEnemyExplodeScore(), this.enemiesExplodedRow, this.rnd(1, 2)));
                this.StartCoroutine(this.LevelScoreGen(0, level.GetTimeScore(), this.timeBonusRow, this.rnd(1, 2)));
                this.StartCoroutine(this.LevelScoreGen(0, level.GetRascalStompScore(), this.rascalsStompedRow, this.rnd(1, 2)));
                yield return new WaitForSeconds(this.rnd(2, 2.5f));
                this.levelScoreSumText.text = string.Format(UITokens.LevelScoreSumFormat, level.GetTotalScore());
                this.StartCoroutine(this.TotalScoreGen(preTotal.TotalCompletedCubeCount, total.TotalCompletedCubeCount, this.cubesCompletedRow, this.rnd(1, 2)));
                this.StartCoroutine(this.TotalScoreGen(preTotal.GetEnemyExplodeScore(), total.GetEnemyExplodeScore(), this.enemiesExplodedRow, this.rnd(1, 2)));
                this.StartCoroutine(this.TotalScoreGen(preTotal.GetTimeScore(), total.GetTimeScore(), this.timeBonusRow, this.rnd(1, 2)));
                this.StartCoroutine(this.TotalScoreGen(preTotal.GetRascalStompScore(), total.GetRascalStompScore(), this.rascalsStompedRow, this.rnd(1, 2)));
                yield return new WaitForSeconds(this.rnd(2, 2.5f));
                this.totalScoreSumText.text = string.Format(UITokens.TotalScoreSumFormat, total.GetTotalScore());
            }
            else
            {
                this.StartCoroutine(this.TotalScoreGen(0, level.TotalCompletedCubeCount, this.cubesCompletedRow, this.rnd(1, 2)));
                this.StartCoroutine(this.TotalScoreGen(0, level.GetEnemyExplodeScore(), this.enemiesExplodedRow, this.rnd(1, 2)));
                this.StartCoroutine(this.TotalScoreGen(0, level.GetTimeScore(), this.timeBonusRow, this.rnd(1, 2)));
                this.StartCoroutine(this.TotalScoreGen(0, level.GetRascalStompScore(), this.rascalsStompedRow, this.rnd(1, 2)));
                yield return new WaitForSeconds(this.rnd(2, 2.5f));

                if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding)
                {
                    this.totalScoreSumText.text = string.Format(UITokens.TotalScoreSumFormat, level.GetTotalScore());
                }
            }
        }

        private float rnd(float min, float max)
        {
            // Unity's float overload includes both ends, so rnd(1, 2) can return exactly 2.
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>
        /// Counts a row's level score from startVal to endVal, growing its font from 0 to
        /// fontSizeStart, with random tick sounds.
        /// </summary>
        private IEnumerator LevelScoreGen(int startVal, int endVal, StatisticsRow row, float totalTime)
        {
            var dTime = 0f;
            var currentVal = startVal;
            var pct = Mathf.Clamp01(dTime / totalTime);
            var start = startVal;
            var stop = endVal;
            var playsound = 0;
            row.LevelScoreFontSize = 0;

            while (pct < 1)
            {
                // The value uses the pct from the previous frame, so it lags one frame behind the
                // font size; with endVal 30 and pct 0.5 it shows round(15.0) = 15.
                row.LevelScore = Mathf.RoundToInt(Mathf.Lerp(start, stop, pct));
                pct = Mathf.Clamp01(dTime / totalTime);
                dTime += Time.deltaTime;
                row.LevelScoreFontSize = (int)(this.fontSizeStart * pct);

                var index = 0;
                index = UnityEngine.Random.Range(0, this.AudioSources.Length);
                // Integer Random.Range excludes its max, giving 0, 1 or 2, so a tick plays on
                // about one frame in three, and never for a row whose target is 0 or less.
                playsound = UnityEngine.Random.Range(0, 3);
                if (playsound == 1 && endVal > 0)
                {
                    GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(this.AudioSources[index], 1f);
                }

                // Advances once per rendered frame, so the count lasts about totalTime seconds
                // whatever the frame rate.
                yield return new WaitForEndOfFrame();
            }

            // The loop exits on the frame pct reaches 1, before the lagged value catches up, so
            // the exact target and full font size are set here.
            row.LevelScore = endVal;
            row.LevelScoreFontSize = this.fontSizeStart;
        }

        /// <summary>
        /// Same count-up as LevelScoreGen, but on the row's total column and its total font size.
        /// </summary>
        private IEnumerator TotalScoreGen(int startVal, int endVal, StatisticsRow row, float totalTime)
        {
            var dTime = 0f;
            var currentVal = startVal;
            var pct = Mathf.Clamp01(dTime / totalTime);
            var start = startVal;
            var stop = endVal;
            var playsound = 0;
            row.TotalScoreFontSize = 0;

            while (pct < 1)
            {
                row.TotalScore = Mathf.RoundToInt(Mathf.Lerp(start, stop, pct));
                pct = Mathf.Clamp01(dTime / totalTime);
                dTime += Time.deltaTime;
                row.TotalScoreFontSize = (int)(this.fontSizeStart * pct);

                var index = 0;
                index = UnityEngine.Random.Range(0, this.AudioSources.Length);
                playsound = UnityEngine.Random.Range(0, 3);
                if (playsound == 1 && endVal > 0)
                {
                    GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(this.AudioSources[index], 1f);
                }

                yield return new WaitForEndOfFrame();
            }

            row.TotalScore = endVal;
            row.TotalScoreFontSize = this.fontSizeStart;
        }
    }
}
