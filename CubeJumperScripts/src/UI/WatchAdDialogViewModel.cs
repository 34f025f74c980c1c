/*
 * Answers the offer to watch an ad. Yes shows the ad, and in Standard levels it first takes the
 * current level's score off the total. No switches the intermission dialog to its game-over state
 * and shows it. Either way this dialog hides itself.
 */
using CubeJumper.Scripts.Constants;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.UI
{
    public class WatchAdDialogViewModel : MonoBehaviour
    {
        [SerializeField]
        private IntermissionViewModel IntermissionDialogViewModel;

        public void OnYesButtonClicked()
        {
            if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.Standard)
            {
                GameManagerController<CubeJumperGameManager>.Instance.TotalScore -= GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelScore;
            }
            GameManagerController<CubeJumperGameManager>.Instance.DisplayAd();
            this.gameObject.SetActive(false);
        }

        public void OnNoButtonClicked()
        {
            this.IntermissionDialogViewModel.OnGameOver();
            this.IntermissionDialogViewModel.gameObject.SetActive(true);
            this.gameObject.SetActive(false);
        }
    }
}
