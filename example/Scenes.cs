/*
 * Builds each scene's objects in code and registers them with Host. Register maps MainMenu and
 * Settings to their builders and stores four music clips named Track.0 to Track.3 as assets. Each
 * builder first makes sure a game manager exists, then creates an inactive root, hangs the view
 * objects under it, and wires their fields and click listeners. It activates the root last, so
 * Awake and OnEnable run only once everything the scripts read is in place. Inspector fills
 * private serialized fields by reflection where a script offers no public member.
 */
using System;
using CubeJumper.Scripts;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace CubeJumper.Example
{
    /// <summary>
    /// The host's part: builds what Unity's editor would hold in each scene and prefab, with the
    /// project's real components and their inspector fields filled, and registers them with the
    /// engine stand-in. Objects are built inactive, filled, then activated.
    /// </summary>
    public static partial class Scenes
    {
        public static void Register()
        {
            Host.RegisterScene("MainMenu", BuildMainMenu);
            Host.RegisterScene("Settings", BuildSettings);
            RegisterLevels();
            for (int i = 0; i < 4; i++)
            {
                Host.RegisterAsset(string.Format("Track.{0}", i), AudioClip.Create(string.Format("Track.{0}", i), 120f));
            }
        }

        /// <summary>A new inactive object, under parent when one is given.</summary>
        public static GameObject Make(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
                go.SetActive(true);
            }
            return go;
        }

        public static Button MakeButton(string name, Transform parent, Action onClick)
        {
            var button = Make(name, parent).AddComponent<Button>();
            button.onClick.AddListener(() => onClick());
            return button;
        }

        private static Toggle MakeToggle(string name, Transform parent)
        {
            return Make(name, parent).AddComponent<Toggle>();
        }

        /// <summary>A button with a lock icon, locked as the scene saves it (not interactable).</summary>
        private static MenuButtonMainController MakeMenuButton(string name, Transform parent, bool locked, Action onClick)
        {
            Button button = MakeButton(name, parent, onClick);
            // A locked button is not interactable, which Session.Click reports as "does not
            // respond".
            button.interactable = !locked;
            var menuButton = button.gameObject.AddComponent<MenuButtonMainController>();
            menuButton.ButtonScript = button;
            // The lock icon is a child named after the button plus Lock, for example
            // StartButtonLock.
            menuButton.LockIcon = Make(name + "Lock", button.transform).AddComponent<Image>();
            return menuButton;
        }

        /// <summary>
        /// A manager is created only when none is found. Its AudioSource and manager component are
        /// both added while the object is inactive, so the manager wakes with the audio source
        /// already attached.
        /// </summary>
        private static void EnsureGameManager()
        {
            if (UnityEngine.Object.FindObjectOfType<CubeJumperGameManager>() != null)
            {
                return;
            }
            GameObject manager = Make("GameManager");
            manager.AddComponent<AudioSource>().clip = AudioClip.Create("ButtonClick", 0.2f);
            manager.AddComponent<CubeJumperGameManager>();
            manager.SetActive(true);
        }

        private static void BuildMainMenu()
        {
            EnsureGameManager();
            GameObject canvas = Make("MainMenuCanvas");
            GameObject view = Make("MainMenuView", canvas.transform);
            var model = view.AddComponent<MainMenuViewModel>();
            RectTransform jumpyText = Make("JumpyText", canvas.transform).AddComponent<RectTransform>();
            RectTransform cubesterText = Make("CubesterText", canvas.transform).AddComponent<RectTransform>();
            // Inspector.Set writes these private fields by name; a misspelt name throws
            // ArgumentException and aborts the scene build.
            Inspector.Set(model, "jumpyTextAnimator", jumpyText.gameObject.AddComponent<Animator>());
            Inspector.Set(model, "cubesterTextAnimator", cubesterText.gameObject.AddComponent<Animator>());
            Inspector.Set(model, "jumpyTextTransform", jumpyText);
            Inspector.Set(model, "cubesterTextTransform", cubesterText);
            // The start and never-ending buttons begin locked.
            model.StartGameButton = MakeMenuButton("StartButton", canvas.transform, true, model.OnStartButtonClickEvent);
            model.NeverEndingGameButton = MakeMenuButton("NeverEndingButton", canvas.transform, true, model.OnNeverEndingLevelButtonClick);

            GameObject panel = Make("TrainingPanel", canvas.transform);
            // Make switched the panel on under the canvas; it is turned off again so the level
            // list stays hidden until TrainingButton shows it.
            panel.SetActive(false);
            var training = panel.AddComponent<TrainingLevelSelectionViewModel>();
            training.TrainingLevelButtons = new System.Collections.Generic.List<MenuButtonMainController>();
            for (int i = 0; i < 10; i++)
            {
                // index is copied on each pass so every listener keeps its own value. Names count
                // from 1 and indices from 0, so TrainingLevel3 selects index 2, and only
                // TrainingLevel1 starts unlocked.
                int index = i;
                training.TrainingLevelButtons.Add(MakeMenuButton("TrainingLevel" + (i + 1), panel.transform, i > 0, () => training.OnTrainingLevelSelected(index)));
            }
            MakeButton("TrainingBackButton", panel.transform, () => panel.SetActive(false));
            MakeButton("TrainingButton", canvas.transform, () => panel.SetActive(true));
            MakeButton("SettingsButton", canvas.transform, model.OnSettingsButtonClickEvent);
            MakeButton("LeaderboardsButton", canvas.transform, model.OnLeaderboardsButtonClickEvent);
            MakeButton("AchievementsButton", canvas.transform, model.OnAchievementsButtonClickEvent);
            MakeButton("ExitButton", canvas.transform, model.OnExitButtonClick);

            // The jumper flipping on its cube; each landing event changes the cube's colour.
            GameObject jumper = Make("MenuJumper", canvas.transform);
            var animator = jumper.AddComponent<Animator>();
            // Each flip clip lasts 1.2 seconds and fires its landing event 1 second in.
            animator.runtimeAnimatorController = Controller(
                Clip("FrontFlip", 1.2f, new AnimationEvent { functionName = "OnFrontFlipLanded", time = 1f }),
                Clip("BackFlip", 1.2f, new AnimationEvent { functionName = "OnBackFlipLanded", time = 1f }));
            jumper.AddComponent<JumperMenuPerformanceBehaviour>().AnimationController = animator;
            var menuCube = MakeScoringCube<MenuCube>("MenuCube", canvas.transform, new Vector3(0, -1, 0));
            menuCube.TopColor = new Color(0.96f, 0.55f, 0.13f);
            menuCube.AlternateColor = new Color(0f, 0.66f, 0.91f);
            jumper.AddComponent<CubeJumper.Scripts.Jumper.MenuCubeBehaviour>().MenuCube = menuCube;
            canvas.SetActive(true);
        }

        private static void BuildSettings()
        {
            EnsureGameManager();
            GameObject canvas = Make("SettingsCanvas");
            GameObject view = Make("SettingsView", canvas.transform);
            view.AddComponent<AudioSource>().clip = AudioClip.Create("SoundEffectTest", 0.5f);
            var model = view.AddComponent<SettingsViewModel>();
            model.SoundEffectBars = new Toggle[10];
            model.MusicBars = new Toggle[10];
            for (int i = 0; i < 10; i++)
            {
                // bars counts from 1 and is captured on each pass, so SoundBar4's listener passes
                // 4.
                int bars = i + 1;
                // A bar is a toggle the player taps: the tap sets the volume to that many bars.
                model.SoundEffectBars[i] = MakeToggle("SoundBar" + bars, canvas.transform);
                // Session.Click invokes this Button because it prefers a button over a toggle,
                // while the Toggle's isOn is what Snapshot counts for the bar.
                model.SoundEffectBars[i].gameObject.AddComponent<Button>().onClick.AddListener(() => model.OnClickSoundEffectsBar(bars));
                model.MusicBars[i] = MakeToggle("MusicBar" + bars, canvas.transform);
                model.MusicBars[i].gameObject.AddComponent<Button>().onClick.AddListener(() => model.OnClickMusicBar(bars));
            }
            model.MuteSoundEffects = MakeToggle("MuteSoundEffects", canvas.transform);
            // The mute toggles react to onValueChanged and ignore the new value it passes.
            model.MuteSoundEffects.onValueChanged.AddListener(on => model.OnMuteSoundEffectsBarToggled());
            model.MuteMusic = MakeToggle("MuteMusic", canvas.transform);
            model.MuteMusic.onValueChanged.AddListener(on => model.OnMuteMusicBarToggled());
            MakeButton("BackButton", canvas.transform, model.OnBackToMainMenu);
            canvas.SetActive(true);
        }
    }

    /// <summary>Sets a serialized private field, as the editor's inspector does.</summary>
    public static class Inspector
    {
        /// <summary>
        /// Searches the runtime type and then each base type, because GetField does not return
        /// private fields declared in a base class; the first match is written. A field found
        /// nowhere throws ArgumentException, and a value of the wrong type makes SetValue throw.
        /// </summary>
        public static void Set(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var info = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }
    }
}
