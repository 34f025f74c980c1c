/*
 * Shows and edits sound-effect and music volume, each as a row of toggle bars in tenths plus a
 * mute toggle, and writes every change straight into the manager's UserSettings. Start loads the
 * settings if none are loaded, then replays the stored volumes through the same handlers a click
 * uses; isInitializing is set meanwhile so no test sound plays. Music changes take effect at once
 * through UpdateMusicVolume. The settings are saved only on the way back to the main menu.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Services;
using DormeNix.Common.GameManager;
using UnityEngine;
using UnityEngine.UI;

namespace CubeJumper.Scripts.UI
{
    public class SettingsViewModel : MonoBehaviour
    {
        private AudioSource soundEffectTest;
        private bool isInitializing;

        public Toggle[] SoundEffectBars;
        public Toggle MuteSoundEffects;

        public Toggle[] MusicBars;
        public Toggle MuteMusic;

        void Awake()
        {
            this.soundEffectTest = GetComponent<AudioSource>();
        }

        void Start()
        {
            if (GameManagerController<CubeJumperGameManager>.Instance.UserSettings == null)
            {
                GameManagerController<CubeJumperGameManager>.Instance.LoadUserSettings();
            }

            // Keeps the test sound silent while the stored values are replayed.
            this.isInitializing = true;
            SetVolume(GameManagerController<CubeJumperGameManager>.Instance.UserSettings.SoundEffectsVolume, this.OnClickSoundEffectsBar, this.MuteSoundEffects, this.OnMuteSoundEffectsBarToggled);
            SetVolume(GameManagerController<CubeJumperGameManager>.Instance.UserSettings.MusicVolume, this.OnClickMusicBar, this.MuteMusic, this.OnMuteMusicBarToggled);
            this.isInitializing = false;
        }

        private void SetVolume(float volume, System.Action<int> clickAction, Toggle muteToggle, System.Action muteAction)
        {
            // Volume 0..1 maps to a bar count in tenths: 0.7 gives 7 lit bars, while 0.04 rounds
            // to 0 and is shown as muted instead.
            var roundedVolume = Mathf.RoundToInt(volume * 10);
            if (roundedVolume > 0)
            {
                clickAction(roundedVolume);
            }
            else
            {
                // The toggle is set before muteAction runs because the handler reads it to choose
                // the bar states and the volume.
                muteToggle.isOn = true;
                muteAction();
            }
        }

        public void OnClickSoundEffectsBar(int clickIndex)
        {
            // Clicking any bar always unmutes.
            this.MuteSoundEffects.isOn = false;

            for (var i = 0; i < this.SoundEffectBars.Length; ++i)
            {
                this.SoundEffectBars[i].isOn = false;
            }

            // Lights bars 0 through clickIndex-1, so clickIndex must not exceed
            // SoundEffectBars.Length.
            for (var i = 0; i < clickIndex; ++i)
            {
                this.SoundEffectBars[i].isOn = true;
            }

            // For example, clickIndex 3 stores 0.3.
            GameManagerController<CubeJumperGameManager>.Instance.UserSettings.SoundEffectsVolume = clickIndex * 0.1f;

            // The test clip plays only for user clicks, not during Start.
            if (this.isInitializing == false)
            {
                GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(this.soundEffectTest, 1f);
            }
        }

        public void OnMuteSoundEffectsBarToggled()
        {
            for (var i = 0; i < this.SoundEffectBars.Length; ++i)
            {
                this.SoundEffectBars[i].isOn = !this.MuteSoundEffects.isOn;
            }

            // Unmuting sets full volume, 1.0, rather than the level before muting.
            GameManagerController<CubeJumperGameManager>.Instance.UserSettings.SoundEffectsVolume = this.MuteSoundEffects.isOn ? 0.0f : 1.0f;
        }

        public void OnClickMusicBar(int clickIndex)
        {
            this.MuteMusic.isOn = false;

            for (var i = 0; i < this.MusicBars.Length; ++i)
            {
                this.MusicBars[i].isOn = false;
            }

            for (var i = 0; i < clickIndex; ++i)
            {
                this.MusicBars[i].isOn = true;
            }

            GameManagerController<CubeJumperGameManager>.Instance.UserSettings.MusicVolume = clickIndex * 0.1f;
            // Applies the new music volume right away; a bar click of 5 sets 0.5.
            GameManagerController<CubeJumperGameManager>.Instance.UpdateMusicVolume();
        }

        public void OnMuteMusicBarToggled()
        {
            for (var i = 0; i < this.MusicBars.Length; ++i)
            {
                this.MusicBars[i].isOn = !this.MuteMusic.isOn;
            }

            // As with sound effects, unmuting gives 1.0, and the change is applied at once.
            GameManagerController<CubeJumperGameManager>.Instance.UserSettings.MusicVolume = this.MuteMusic.isOn ? 0.0f : 1.0f;
            GameManagerController<CubeJumperGameManager>.Instance.UpdateMusicVolume();
        }

        /// <summary>
        /// Settings are only persisted here, then the main menu is shown again.
        /// </summary>
        public void OnBackToMainMenu()
        {
            GameManagerController<CubeJumperGameManager>.Instance.SaveUserSettings();
            GameManagerController<CubeJumperGameManager>.Instance.ChangeScene(LevelToken.MainMenuScene);
        }
    }
}
