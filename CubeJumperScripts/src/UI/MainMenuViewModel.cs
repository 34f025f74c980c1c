/*
 * Drives the main menu. On enable it starts the menu music and sign-in, and it locks the standard
 * and never-ending buttons until the manager reports the main game unlocked; that check runs again
 * whenever the training-level count changes. On disable it snaps both title texts to their resting
 * pose and drops the subscription. The button handlers reset time scale, lives, launch mode and
 * score on the shared game manager before changing scene, or they open the achievement and
 * leaderboard screens.
 */
using System;
using CubeJumper.Scripts.Constants;
using DormeNix.Common.Events;
using DormeNix.Common.GameManager;
using UnityEngine;
using UnityEngine.UI;

namespace CubeJumper.Scripts.UI
{
    public class MainMenuViewModel : MonoBehaviour
    {
        [SerializeField]
        private Animator jumpyTextAnimator;

        [SerializeField]
        private Animator cubesterTextAnimator;

        [SerializeField]
        private RectTransform jumpyTextTransform;

        [SerializeField]
        private RectTransform cubesterTextTransform;

        public MenuButtonMainController StartGameButton;
        public MenuButtonMainController NeverEndingGameButton;

        private CubeJumperGameManager manager;
        private Guid trainingLevelCompletedChangedToken;

        private Vector2 jumpyTextFinishedPosition;
        private Vector2 cubesterTextFinishedPosition;

        /// <summary>
        /// These resting anchored positions are applied in OnDisable; setting them in Awake means
        /// they exist before the first disable.
        /// </summary>
        void Awake()
        {
            this.jumpyTextFinishedPosition = new Vector2(182.0f, 285.0f);
            this.cubesterTextFinishedPosition = new Vector2(381.0f, 146.0f);
        }

        void OnEnable()
        {
            this.manager = GameManagerController<CubeJumperGameManager>.Instance;
            this.manager.PlayMainMenuMusic();

            this.manager.AchievementsService.AuthenticateUser();

            // The returned token is kept so that OnDisable can remove exactly this subscription.
            this.trainingLevelCompletedChangedToken = EventManager.Subscribe(EventKey.TrainingLevelCountChangedEvent, this.OnTrainingLevelCompletedCountChanged);

            // Runs once directly so the buttons show the current unlock state without waiting for
            // an event.
            this.OnTrainingLevelCompletedCountChanged();
        }

        void OnDisable()
        {
            // The animators are stopped first so they stop driving the transforms that are set
            // next. Nothing in this class turns them back on, so later visits show the titles
            // already at rest.
            this.jumpyTextAnimator.enabled = false;
            this.cubesterTextAnimator.enabled = false;

            this.jumpyTextTransform.anchoredPosition = this.jumpyTextFinishedPosition;
            this.jumpyTextTransform.rotation = Quaternion.identity;

            this.cubesterTextTransform.anchoredPosition = this.cubesterTextFinishedPosition;
            this.cubesterTextTransform.rotation = Quaternion.identity;

            EventManager.UnSubscribe(EventKey.TrainingLevelCountChangedEvent, this.trainingLevelCompletedChangedToken);
        }

        public void OnStartButtonClickEvent()
        {
            GameManagerController<CubeJumperGameManager>.Instance.ResetTimeScale();
            // A standard run starts with three lives and a fresh score before advancing to the
            // next level.
            GameManagerController<CubeJumperGameManager>.Instance.Lives = 3;
            GameManagerController<CubeJumperGameManager>.Instance.MenuLevelLaunch = MenuLaunchType.Standard;
            GameManagerController<CubeJumperGameManager>.Instance.TotalScore.ResetScore();
            GameManagerController<CubeJumperGameManager>.Instance.AdvanceToTheNextLevel(false);
        }

        public void OnNeverEndingLevelButtonClick()
        {
            GameManagerController<CubeJumperGameManager>.Instance.ResetTimeScale();
            // Never-ending mode gets a single life instead of three.
            GameManagerController<CubeJumperGameManager>.Instance.Lives = 1;
            GameManagerController<CubeJumperGameManager>.Instance.MenuLevelLaunch = MenuLaunchType.NeverEnding;
            GameManagerController<CubeJumperGameManager>.Instance.TotalScore.ResetScore();
            GameManagerController<CubeJumperGameManager>.Instance.ChangeScene(LevelToken.NeverEndingLevelName);
        }

        public void OnSettingsButtonClickEvent()
        {
            GameManagerController<CubeJumperGameManager>.Instance.ChangeScene(StringTokens.SettingsSceneName);
        }

        public void OnLeaderboardsButtonClickEvent()
        {
            GameManagerController<CubeJumperGameManager>.Instance.AchievementsService.ShowLeaderboardsUI();
        }

        public void OnAchievementsButtonClickEvent()
        {
            GameManagerController<CubeJumperGameManager>.Instance.AchievementsService.ShowAchievementsUI();
        }

        public void OnExitButtonClick()
        {
            // Every other GameObject is destroyed before quitting; the comparison keeps this
            // menu's own object alive.
            var allObjects = FindObjectsOfType(typeof(GameObject));
            for (var i = 0; i < allObjects.Length; ++i)
            {
                var go = allObjects[i] as GameObject;
                if (gameObject != go) //Of course we don't want to destroy our self do we now!
                {
                    Destroy(go);
                }
            }
            Application.Quit();
        }

        private void OnTrainingLevelCompletedCountChanged()
        {
            // Both buttons follow the single MainGameUnlocked flag, so they always lock and unlock
            // together.
            this.StartGameButton.Locked = !this.manager.MainGameUnlocked;
            this.NeverEndingGameButton.Locked = !this.manager.MainGameUnlocked;
        }
    }
}
