/*
 * Runs a training level that is won by lasting until the timer runs out, so the timer is the goal
 * rather than a limit. SetIsTimedLevel marks the level as timed but not yet running.
 * SetAndStartTimer loads survivalTime into both the remaining and the total time, then starts the
 * timer. When time expires the level completes, and the HUD progress line shows the time text.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.States;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.Level
{
    public class TimedSurvivalTrainingLevelController : LevelController
    {
        /// <summary>
        /// Length of the survival timer, set in the editor.
        /// </summary>
        [SerializeField]
        private float survivalTime;

        public override bool IsRascalAllowed
        {
            get { return false; }
        }


        protected override void SetIsTimedLevel()
        {
            isTimerAlive = false;
            IsTimed = true;
        }

        public override void SetAndStartTimer()
        {
            hasTimerStarted = true;
            // TotalTimeAllowed and TimeRemaining both start at survivalTime; with 30, both read 30
            // and previousUpdateTime is 30 too.
            TimeRemaining = TotalTimeAllowed = survivalTime;
            previousUpdateTime = TimeRemaining;
            isTimerAlive = true;
        }

        public override void UpdateLevelProgress()
        {
        }

        public override bool CheckIfGoalIsComplete()
        {
            // Met only once the remaining time reaches zero or below.
            return TimeRemaining <= 0;
        }

        protected override void UpdateTimeOnLevelHud(string timeText)
        {
            gameManager.LevelHud.UpdateProgress(timeText);
        }

        protected override void OnTimeExpired()
        {
            // Expiry marks the level complete and moves to CompleteLevelState instead of failing
            // the level.
            isLevelComplete = true;
            gameManager.SetMonoState<CompleteLevelState>();
        }
    }
}
