/*
 * Stomp level: each rascal stomp refreshes the HUD count, and at three stomps the game switches to
 * the complete state. The rascal and bomber-shot intervals are fixed instead of using the base
 * calculation.
 */
using CubeJumper.Scripts.FloatingBomber;
using CubeJumper.Scripts.States;
using DormeNix.Common.GameManager;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Level
{
    public class StompThatRascalLevelController : LevelController
    {
        public override void OnStompRascal()
        {
            base.OnStompRascal();
            // Progress is rechecked after every stomp, so the goal is detected on the stomp that
            // reaches three.
            this.UpdateLevelProgress();
        }

        public override bool CheckIfGoalIsComplete()
        {
            // The goal is three stomps, matching the "/3" in the HUD text.
            return this.LevelScore.RascalStomp >= 3;
        }

        protected override int CalculateRascalInterval()
        {
            // A fixed value replaces the base calculation used by the bomber setup.
            return 1;
        }

        protected override float CalculateBomberShotInterval()
        {
            return .5f;
        }

        public override void UpdateLevelProgress()
        {
            // The HUD shows the current stomp count through the format string.
            string levelHudMessage = string.Format(UITokens.StompThatRascalProgressFormat, LevelScore.RascalStomp);
            GameManagerController<CubeJumperGameManager>.Instance.LevelHud.UpdateProgress(levelHudMessage);
            // isLevelComplete ensures the complete state is entered only once.
            if (this.CheckIfGoalIsComplete() && !isLevelComplete)
            {
                isLevelComplete = true;
                GameManagerController<CubeJumperGameManager>.Instance.SetMonoState<CompleteLevelState>();
            }
        }
    }
}
