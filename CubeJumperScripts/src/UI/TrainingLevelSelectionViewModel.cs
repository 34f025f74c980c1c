/*
 * Starts a chosen training level, and on each enable it locks every button beyond the next
 * unfinished level.
 */
using System.Collections.Generic;
using DormeNix.Common.GameManager;
using UnityEngine;
using UnityEngine.UI;

namespace CubeJumper.Scripts.UI
{
    public class TrainingLevelSelectionViewModel : MonoBehaviour
    {
        public List<MenuButtonMainController> TrainingLevelButtons;

        private int completedTrainingLevels;

        public void OnTrainingLevelSelected(int index)
        {
            GameManagerController<CubeJumperGameManager>.Instance.ResetTimeScale();
            // Training runs with zero lives, and the score is reset after the level is requested.
            GameManagerController<CubeJumperGameManager>.Instance.Lives = 0;
            GameManagerController<CubeJumperGameManager>.Instance.StartSpecificTrainingLevel(index);
            GameManagerController<CubeJumperGameManager>.Instance.TotalScore.ResetScore();
        }

        void OnEnable()
        {
            this.completedTrainingLevels = GameManagerController<CubeJumperGameManager>.Instance.TrainingLevelsCompleted;
            for (var i = 0; i < this.TrainingLevelButtons.Count; ++i)
            {
                // Button i is open when i <= the completed count. With 2 levels done, buttons 0, 1
                // and 2 are open, so the next unfinished level can always be played.
                this.TrainingLevelButtons[i].Locked = i > this.completedTrainingLevels;
            }
        }
    }
}
