/*
 * Runs the in-level HUD, switching its elements between four modes: the camera-pan title
 * (ShowCameraPanTitle), live play (ActivateLiveGameLevelHud), pause, and the intermission. Pausing
 * publishes the pause event and asks the game manager to pause. Unpausing resumes, publishes the
 * unpause event and restores the elements according to whether the current state is still
 * PanLevelState. Text and color setters are called from outside to keep score, time, progress,
 * lives and the cube instructions current. When lives run out, the intermission waits briefly for
 * a rewarded ad and shows either the ad dialog or the game-over panel.
 */
using System.Collections;
using CubeJumper.Scripts.States;
using DormeNix.Common.Events;
using DormeNix.Common.GameManager;
using UnityEngine;
using UnityEngine.Monetization;
using UnityEngine.UI;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.UI
{
    public class LevelHudViewModel : MonoBehaviour
    {
        /// <summary>
        /// Kept so ActivateLiveGameLevelHud can put back the level text that ShowCameraPanTitle
        /// clears.
        /// </summary>
        private string levelName;
        [SerializeField] private GameObject extraLifeQueue;
        [SerializeField] private Image[] extraLifeNodes;
        [SerializeField] private Text extraLifeOverflowText;
        [SerializeField] private Text scoreText;
        [SerializeField] private Text levelText;
        [SerializeField] private Text progressText;
        [SerializeField] private Text timeText;
        [SerializeField] private Text cameraPanTitleText;
        [SerializeField] private Text subTitleText;
        [SerializeField] private Button pauseButton;
        [SerializeField] private Button playButton;
        [SerializeField] private Button exitButton;
        [SerializeField] private IntermissionViewModel intermissionPanel;
        [SerializeField] private WatchAdDialogViewModel adDialog;
        [SerializeField] private GameObject cubeInstructionPanel;
        [SerializeField] private Image[] cubeInstructionSides;
        [SerializeField] private Image[] cubeInstructionTops;
        [SerializeField] private Text specialMessageText;
        /// <summary>
        /// Kept so UnPauseGame can restore the title after pausing overwrote it with the paused
        /// text.
        /// </summary>
        private string cameraPanTitle;
        /// <summary>
        /// True from ShowCameraPanTitle until HideTimeText; decides whether unpausing shows the
        /// time again.
        /// </summary>
        private bool canShowTime;

        public string CameraPanTitle
        {
            get { return this.cameraPanTitle; }
        }

        /// <summary>
        /// The pause-only buttons, the intermission panel and the instructions start hidden.
        /// </summary>
        private void Awake()
        {
            this.exitButton.gameObject.SetActive(false);
            this.playButton.gameObject.SetActive(false);
            this.intermissionPanel.gameObject.SetActive(false);
            this.cubeInstructionPanel.gameObject.SetActive(false);
        }

        public void OnExitButtonClicked()
        {
            // Unpausing first resumes the game manager and publishes the unpause event before the
            // scene changes.
            this.UnPauseGame();
            GameManagerController<CubeJumperGameManager>.Instance.ChangeScene(LevelToken.MainMenuScene);
        }

        /// <summary>
        /// The pause event goes out before the HUD switches to its paused layout and before the
        /// game manager pauses.
        /// </summary>
        public void OnPauseButtonClickedEvent()
        {
            EventManager.Publish(Constants.EventKey.PauseEvent);
            this.cubeInstructionPanel.SetActive(false);
            this.exitButton.gameObject.SetActive(true);
            // ShowCameraPanTitle disables the button component, so it is re-enabled here as well
            // as shown.
            this.exitButton.enabled = true;
            this.pauseButton.gameObject.SetActive(false);
            this.playButton.gameObject.SetActive(true);
            this.cameraPanTitleText.gameObject.SetActive(true);
            this.cameraPanTitleText.text = UITokens.GamePausedText;
            this.progressText.gameObject.SetActive(false);
            this.levelText.gameObject.SetActive(false);
            this.specialMessageText.gameObject.SetActive(false);
            this.timeText.gameObject.SetActive(false);
            this.scoreText.gameObject.SetActive(false);
            this.extraLifeQueue.gameObject.SetActive(false);
            GameManagerController<CubeJumperGameManager>.Instance.PauseGame();
        }

        public void UpdateCubeInstructionSideColor(Color color)
        {
            for (int i = 0; i < this.cubeInstructionSides.Length; i++)
            {
                this.cubeInstructionSides[i].color = color;
            }
        }

        public void UpdateCubeInstructionTopColors(Color[] colors)
        {
            for (int i = 0; i < this.cubeInstructionTops.Length; i++)
            {
                // colors needs at least one entry per top image, or the loop throws; extra entries
                // are ignored.
                this.cubeInstructionTops[i].color = colors[i];
            }
        }

        public void UpdateSpecialMessage(string message)
        {
            this.specialMessageText.text = message;
        }

        public void OnPlayButtonClickedEvent()
        {

            this.UnPauseGame();
        }

        public void UpdateScore(string scoreText)
        {
            this.scoreText.text = scoreText;
        }

        public void UpdateTime(string timeText)
        {
            this.timeText.text = timeText;
        }

        public void UpdateLevelName(string levelName)
        {
            this.levelName = levelName;
            this.levelText.text = levelName;
        }

        public virtual void UpdateProgress(string progressText)
        {
            this.progressText.text = progressText;
        }

        public virtual void ShowCameraPanTitle(string title, string subTitle)
        {
            this.canShowTime = true;
            this.extraLifeQueue.SetActive(false);
            this.specialMessageText.gameObject.SetActive(false);
            // Only the Button component is disabled; pausing shows the exit button's object and
            // re-enables the component.
            this.exitButton.enabled = false;
            this.levelText.text = string.Empty;
            this.scoreText.text = string.Empty;
            this.progressText.text = string.Empty;
            this.timeText.text = string.Empty;
            this.cameraPanTitle = title;
            this.cameraPanTitleText.gameObject.SetActive(true);
            this.cameraPanTitleText.text = this.cameraPanTitle;
            subTitleText.gameObject.SetActive(true);
            subTitleText.text = subTitle;
        }

        public virtual void ActivateLiveGameLevelHud()
        {
            this.cameraPanTitleText.gameObject.SetActive(false);
            this.subTitleText.gameObject.SetActive(false);
            this.specialMessageText.gameObject.SetActive(true);
            this.playButton.gameObject.SetActive(false);
            this.exitButton.gameObject.SetActive(false);
            this.cubeInstructionPanel.SetActive(true);
            this.pauseButton.gameObject.SetActive(true);
            this.scoreText.gameObject.SetActive(true);
            this.levelText.gameObject.SetActive(true);
            this.progressText.gameObject.SetActive(true);
            this.timeText.gameObject.SetActive(true);
            this.extraLifeQueue.SetActive(true);
            // The time text is shown here whatever canShowTime says; only unpausing consults the
            // flag.
            this.levelText.text = this.levelName;
        }

        public void HideTimeText()
        {
            // Clearing the flag keeps UnPauseGame from showing the time again.
            this.canShowTime = false;
            this.timeText.gameObject.SetActive(false);
        }

        public void ShowIntermission()
        {
            this.specialMessageText.gameObject.SetActive(false);
            this.pauseButton.gameObject.SetActive(false);
            this.scoreText.gameObject.SetActive(false);
            this.levelText.gameObject.SetActive(false);
            this.progressText.gameObject.SetActive(false);
            this.timeText.gameObject.SetActive(false);
            this.extraLifeQueue.SetActive(false);
            this.cubeInstructionPanel.SetActive(false);

            switch (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType)
            {
                case Constants.LevelType.Standard:
                case Constants.LevelType.NeverEnding:
                    // With no lives left in standard or never-ending levels, the ad queue decides
                    // which panel appears, so this returns without showing the intermission.
                    if (GameManagerController<CubeJumperGameManager>.Instance.Lives <= 0)
                    {
                        this.StartCoroutine(this.QueueUpAdDialog());
                        return;
                    }
                    
                    this.intermissionPanel.gameObject.SetActive(true);
                    break;
                case Constants.LevelType.Training:
                    this.intermissionPanel.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }

        private IEnumerator QueueUpAdDialog()
        {
            // Checks ad readiness once per frame; e.g. if it is ready on the 40th check the ad
            // dialog opens, and after 100 failed waits attempts reaches 101 and the loop stops.
            var attempts = 0;
            while(!Monetization.IsReady(AdToken.rewardVideo)) {
                attempts++;
                if (attempts > 100)
                    break;

                yield return null; 
            }
            // Readiness is checked again because the loop also ends on the break; failing either
            // test leads to game over.
            if (attempts <= 100 && Monetization.IsReady(AdToken.rewardVideo))
            {
                this.adDialog.gameObject.SetActive(true);
                this.intermissionPanel.gameObject.SetActive(false);
            }
            else
            {
                // OnGameOver runs before activation so the panel's OnEnable already sees the
                // game-over flag.
                this.intermissionPanel.OnGameOver();
                this.intermissionPanel.gameObject.SetActive(true);
            }
        }

        public void UpdateExtraLifeQueue()
        {
            this.extraLifeOverflowText.text = string.Empty;

            // All nodes are cleared first so lost lives disappear; zero or negative lives leaves
            // every node off and no overflow text.
            for (var i = 0; i < this.extraLifeNodes.Length; i++)
            {
                this.extraLifeNodes[i].enabled = false;
            }

            for (var i = 0; i < GameManagerController<CubeJumperGameManager>.Instance.Lives; i++)
            {
                if (i < this.extraLifeNodes.Length)
                {
                    this.extraLifeNodes[i].enabled = true;
                }
                else
                {
                    // Overwritten for each extra life, so the last value wins: with 3 nodes and 5
                    // lives, i = 3 gives +1 and i = 4 gives +2.
                    this.extraLifeOverflowText.text = string.Format("+{0}", i + 1 - this.extraLifeNodes.Length);
                }
            }
        }

        private void UnPauseGame()
        {
            this.playButton.gameObject.SetActive(false);
            this.pauseButton.gameObject.SetActive(true);
            this.exitButton.gameObject.SetActive(false);
            // The pan title comes back only if the level is still in its camera pan state, and
            // the live elements the pan hides only if it is not.
            var isPanning = GameManagerController<CubeJumperGameManager>.Instance.CurrentMonoState.GetType() == typeof(PanLevelState);
            this.cubeInstructionPanel.SetActive(!isPanning);
            this.cameraPanTitleText.text = this.cameraPanTitle;
            cameraPanTitleText.gameObject.SetActive(isPanning);
            this.progressText.gameObject.SetActive(true);
            this.levelText.gameObject.SetActive(true);
            this.specialMessageText.gameObject.SetActive(!isPanning);
            // Time visibility follows canShowTime rather than the pan state.
            this.timeText.gameObject.SetActive(this.canShowTime);
            this.scoreText.gameObject.SetActive(true);
            this.extraLifeQueue.SetActive(!isPanning);
            // The game manager resumes before listeners hear the unpause event.
            GameManagerController<CubeJumperGameManager>.Instance.ResumeFromPause();
            EventManager.Publish(Constants.EventKey.UnPauseEvent);
        }
    }
}
