/*
 * Drives the game from a text script without a screen. Main reads the options and the command
 * source, registers the scenes, builds MainMenu at once and runs one frame, so every behaviour has
 * had Start before anything is read. A single Session then holds the last snapshot the user saw.
 * Each command goes through Run, which acts on the game only through clicks, queued touches and
 * whole frames run by Host, and then prints the difference between a fresh Snapshot and that
 * stored one. The exit code reports whether any script exception was logged during the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CubeJumper.Scripts;
using DormeNix.Common.GameManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CubeJumper.Example
{
    /// <summary>
    /// Starts the player on MainMenu and plays a session, one command a line, from a file or stdin:
    ///   click NAME     clicks the active button or toggle of that name (ignored when not interactable)
    ///   tap TL|TR|BL|BR [SECONDS]   touches the screen in that quadrant around the jumper, then
    ///                  plays that long (1.5 s by default)
    ///   wait SECONDS   runs the game for that long
    ///   show           prints what the player sees
    ///   # ...          a comment
    /// After each command it prints what changed on screen and in the saved settings.
    /// Options: --data DIR keeps the saved files in DIR instead of the user's folder.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Arguments are read left to right. --data takes the next argument as the save folder, and
        /// any other argument is opened as the session file, a later one replacing an earlier one.
        /// With no file, the commands come from standard input.
        /// </summary>
        public static int Main(string[] args)
        {
            TextReader input = Console.In;
            for (int i = 0; i < args.Length; i++)
            {
                // Set before any scene loads, so the very first snapshot already reads
                // UserSettings.xml from this folder.
                if (args[i] == "--data") Application.persistentDataPath = args[++i];
                else input = new StreamReader(args[i]);
            }
            // The same session plays the same way on every run.
            UnityEngine.Random.InitState(0);
            // Host builds a scene by calling the builder registered under its name, so
            // registration has to come before the first LoadScene.
            Scenes.Register();
            Host.LoadScene("MainMenu");
            // LoadScene builds and wakes the scene but runs no frame; this frame sends Start to
            // every behaviour, so the first Show sees the menu as it is after start-up.
            Host.Step();
            var session = new Session(Console.Out);
            session.Show();
            string line;
            // Reading stops at the end of the input or as soon as the game has asked to quit,
            // whichever comes first.
            while (!Host.QuitRequested && (line = input.ReadLine()) != null)
            {
                session.Run(line);
            }
            // An exception a script threw was logged and the game went on; the run still fails.
            if (Host.Exceptions.Count > 0) Console.Error.WriteLine(Host.Exceptions.Count + " exception(s) in the scripts");
            // Exit code 0 means no script threw; any logged exception gives 1, even when every
            // command ran.
            return Host.Exceptions.Count == 0 ? 0 : 1;
        }
    }

    /// <summary>
    /// Session keeps the last reported snapshot in seen and compares each new snapshot against it,
    /// so a value that changes and changes back within one command is never reported.
    /// </summary>
    public class Session
    {
        private readonly TextWriter output;
        private Dictionary<string, string> seen;

        public Session(TextWriter output)
        {
            this.output = output;
            seen = Snapshot();
        }

        /// <summary>
        /// Blank lines and lines starting with # are skipped without an echo. Every other line is
        /// echoed, split at its first space into the command word and the rest, and dispatched.
        /// Command words match exactly, so Wait or CLICK is an unknown command. A rejected command
        /// returns before PrintChanges and runs no frame.
        /// </summary>
        public void Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            output.WriteLine("> " + line);
            // With a limit of two parts, "tap TL 2" gives "tap" and "TL 2"; a doubled space, as in
            // "wait  3", leaves " 3", which the Trim below turns into "3".
            string[] words = line.Split(new[] { ' ' }, 2);
            string argument = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "click":
                    // The two frames below run even when Click found nothing or the target did not
                    // respond, so the game still moves on.
                    Click(argument);
                    // A scene the click loads is built at the end of this frame and starts in the next.
                    Host.Step(2);
                    break;
                case "tap":
                    string[] tap = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // played stays 1.5 unless a second word is given, since TrySeconds overwrites
                    // it only then; words after the second, as in "tap BR 2 x", are ignored.
                    float played = 1.5f;
                    if (tap.Length == 0 || !new[] { "TL", "TR", "BL", "BR" }.Contains(tap[0])
                        || (tap.Length > 1 && !TrySeconds(tap[1], out played)))
                    {
                        output.WriteLine("  tap takes TL, TR, BL or BR, and seconds to play");
                        return;
                    }
                    // Tap prints its own reason when it fails; the command then returns with no
                    // frames run and no change report.
                    if (!Tap(tap[0])) return;
                    Host.RunSeconds(played);
                    break;
                case "wait":
                    if (!TrySeconds(argument, out float seconds))
                    {
                        output.WriteLine("  wait takes a number of seconds, finite and not negative");
                        return;
                    }
                    // RunSeconds stops half a frame short of the requested end, so "wait 0", or
                    // any wait shorter than half a frame, runs no frame at all.
                    Host.RunSeconds(seconds);
                    break;
                case "show":
                    Show();
                    // Returns before PrintChanges because Show has already printed everything and
                    // reset the baseline.
                    return;
                default:
                    output.WriteLine("  unknown command");
                    return;
            }
            PrintChanges();
        }

        /// <summary>
        /// Click acts through the object's Button if it has one, and through its Toggle otherwise.
        /// A Settings volume bar carries both, so clicking it runs the button listener that sets
        /// the volume rather than flipping the toggle.
        /// </summary>
        private void Click(string name)
        {
            GameObject target = GameObject.Find(name);
            if (target == null)
            {
                output.WriteLine("  nothing named " + name + " on screen");
                return;
            }
            var button = target.GetComponent<Button>();
            var toggle = target.GetComponent<Toggle>();
            Selectable selectable = (Selectable)button ?? toggle;
            // An object with neither component, or whose selectable is not interactable (such as a
            // menu button built locked), is reported and left alone.
            if (selectable == null || !selectable.IsInteractable())
            {
                output.WriteLine("  " + name + " does not respond");
                return;
            }
            // A button fires its onClick listeners directly. A toggle is flipped through isOn, the
            // property whose change Unity's Toggle reports through onValueChanged, which is where
            // the mute toggles listen.
            if (button != null) button.onClick.Invoke();
            else toggle.isOn = !toggle.isOn;
        }

        /// <summary>Reads a number of seconds as a session writes it, with a decimal point: finite and not negative.</summary>
        private static bool TrySeconds(string text, out float seconds)
        {
            // The invariant culture makes "1.5" read the same on every machine and rejects "1,5".
            // Exponents such as "2e1" (20) pass, NaN and the infinities fail the IsFinite check,
            // and "-0" passes as zero.
            return float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)
                && float.IsFinite(seconds) && seconds >= 0;
        }

        /// <summary>A touch 200 pixels diagonally off the jumper's point on the screen; false, with no touch, when that point is off the screen.</summary>
        private bool Tap(string quadrant)
        {
            // The jumper comes from the scene's game manager and is projected through the main
            // camera; without the manager, the jumper or the camera, nothing is queued.
            var manager = UnityEngine.Object.FindObjectOfType<CubeJumperGameManager>();
            Camera camera = Camera.main;
            if (manager == null || manager.Jumper == null || camera == null)
            {
                output.WriteLine("  no jumper on screen");
                return false;
            }
            Vector3 jumper = camera.WorldToScreenPoint(manager.Jumper.transform.position);
            // L quadrants move left and T quadrants move up, in screen pixels where y grows
            // upwards. For example, a jumper drawn at (400, 300) with BL gives a touch at (200,
            // 100).
            var touch = new Vector2(jumper.x + (quadrant.EndsWith("L") ? -200 : 200), jumper.y + (quadrant.StartsWith("T") ? 200 : -200));
            // The screen edges themselves count as on screen: an x equal to Screen.width passes,
            // while an x of -1 does not.
            if (touch.x < 0 || touch.x > Screen.width || touch.y < 0 || touch.y > Screen.height)
            {
                output.WriteLine("  the " + quadrant + " quadrant around the jumper is off the screen");
                return false;
            }
            // The touch is only queued; it takes effect in the frames that Run starts right after
            // through RunSeconds.
            Input.QueueTouch(touch);
            return true;
        }

        /// <summary>
        /// Replaces the baseline before printing, so the next change report is measured from
        /// exactly what was shown.
        /// </summary>
        public void Show()
        {
            seen = Snapshot();
            foreach (var pair in seen) output.WriteLine("  " + pair.Key + ": " + pair.Value);
        }

        /// <summary>
        /// Each key is reported as new with its value, as changed in the form "before -&gt; after",
        /// or as gone. The menu cube's colour is filtered only from new and changed entries, so
        /// leaving the main menu still prints "menu cube top: gone".
        /// </summary>
        private void PrintChanges()
        {
            Dictionary<string, string> now = Snapshot();
            // The menu cube blends all the time; show prints its colour.
            foreach (var pair in now.Where(p => p.Key != "menu cube top"))
            {
                if (!seen.TryGetValue(pair.Key, out string before)) output.WriteLine("  " + pair.Key + ": " + pair.Value);
                else if (before != pair.Value) output.WriteLine("  " + pair.Key + ": " + before + " -> " + pair.Value);
            }
            foreach (var key in seen.Keys.Where(k => !now.ContainsKey(k))) output.WriteLine("  " + key + ": gone");
            // The baseline moves on, so the next command reports only its own changes.
            seen = now;
        }

        /// <summary>What a player sees, plus the saved settings file.</summary>
        public static Dictionary<string, string> Snapshot()
        {
            var values = new Dictionary<string, string>();
            values["scene"] = SceneManager.GetActiveScene().name;
            var manager = UnityEngine.Object.FindObjectOfType<CubeJumperGameManager>();
            if (manager != null)
            {
                if (manager.CurrentMonoState != null) values["state"] = manager.CurrentMonoState.GetType().Name;
                // Only a source that is both looping and playing counts as music; a stopped or
                // non-looping source is not reported.
                AudioSource music = manager.GetComponents<AudioSource>().FirstOrDefault(s => s.loop && s.isPlaying);
                if (music != null) values["music playing"] = music.clip.name + " at volume " + F(music.volume);
                if (manager.UserSettings != null)
                {
                    values["sound effects volume"] = F(manager.UserSettings.SoundEffectsVolume);
                    values["music volume"] = F(manager.UserSettings.MusicVolume);
                }
                values["training levels completed"] = manager.TrainingLevelsCompleted.ToString();
                if (manager.CurrentLevel != null)
                {
                    values["lives"] = manager.Lives.ToString();
                    values["time scale"] = F(Time.timeScale);
                    if (Camera.main != null) values["camera at"] = Camera.main.transform.position.ToString();
                    GameObject hole = GameObject.Find("BlackHole");
                    if (hole != null) values["black hole height"] = F(hole.transform.position.y);
                    GameObject wheel = GameObject.Find("RotationWheel");
                    // Quaternion.Angle gives the smallest angle from no rotation, between 0 and
                    // 180, so a wheel turned 270 degrees one way reads "90 degrees".
                    if (wheel != null) values["wheel turned"] = Mathf.RoundToInt(Quaternion.Angle(Quaternion.identity, wheel.transform.localRotation)) + " degrees";
                    values["score"] = manager.TotalScore.GetTotalScore().ToString();
                    var cubes = UnityEngine.Object.FindObjectsOfType<CubeJumper.Scripts.Cube.ScoringCube>();
                    values["cubes completed"] = cubes.Count(c => c.IsCubeComplete) + " of " + cubes.Length;
                    var jumper = manager.Jumper;
                    // Reads as the group name, a slash and the cube name when the cube has a
                    // group, followed by "(dead)" when the jumper's dead flag is set.
                    if (jumper != null && jumper.GetCurrentCube() != null) values["jumper on"] = (jumper.GetCurrentCube().Group != null ? jumper.GetCurrentCube().Group.name + "/" : "") + jumper.GetCurrentCube().name + (jumper.dead ? " (dead)" : "");
                    if (jumper != null && jumper.AnimationController.CurrentState != null) values["jumper animation"] = jumper.AnimationController.CurrentState;
                    var bomber = UnityEngine.Object.FindObjectOfType<CubeJumper.Scripts.FloatingBomber.FloatingBomberMainController>();
                    if (bomber != null) values["bomber"] = "stopping point " + bomber.CurrentStoppingPointIndex + ", cannon on the " + bomber.CurrentSide + ", " + manager.FloatingBomberShotCount + " shot cycles";
                    var pills = UnityEngine.Object.FindObjectsOfType<CubeJumper.Scripts.Pill.PillMainController>().Select(p => p.GetComponent<CubeJumper.Scripts.Pill.JumpBehaviour>()).ToArray();
                    // A pill counts as flying while its JumpBehaviour is enabled or it has no
                    // start cube; otherwise it counts as sitting on its start cube.
                    if (pills.Length > 0) values["pills"] = string.Join(", ", pills.Select(p => p.name + (p.enabled || p.StartCube == null ? " flying to " + p.TargetCube.name : " on " + p.StartCube.name)));
                    var rascals = UnityEngine.Object.FindObjectsOfType<CubeJumper.Scripts.Rascal.RascalMainController>();
                    if (rascals.Length > 0) values["rascals"] = string.Join(", ", rascals.Select(r => "on " + r.Group[r.CurrentCubeIndex].name));
                    var level = manager.CurrentLevel;
                    // Items whose collider is missing or disabled are left out. The rest are named
                    // without the (Clone) suffix, so X(Clone) reads X, followed by the cube they
                    // bounce towards, if any.
                    var items = UnityEngine.Object.FindObjectsOfType<CubeJumper.Scripts.PowerUp.BasePowerUpItem>().Where(i => i.colliderComponent != null && i.colliderComponent.enabled);
                    if (items.Any()) values["power ups"] = string.Join(", ", items.Select(i => i.name.Replace("(Clone)", "") + (i.TargetCube != null ? " bouncing to " + i.TargetCube.name : "")));
                    var candles = UnityEngine.Object.FindObjectsOfType<CubeJumper.Scripts.PowerUp.FireWorks.RomanCandle.RomanCandleFlightBehaviour>().Count(c => c.enabled);
                    if (candles > 0) values["roman candles flying"] = candles.ToString();
                    var atom = level.AtomInstance;
                    if (atom != null) values["atom"] = "on " + atom.moveBehaviour.CurrentCube.name
                        + (atom.moveBehaviour.TargetCube != null && atom.moveBehaviour.TargetCube != atom.moveBehaviour.CurrentCube ? ", hopping to " + atom.moveBehaviour.TargetCube.name : "")
                        + (atom.Shocking ? ", shocking" : "");
                    if (level.SlinkyInstance != null) values["slinky"] = "to " + level.SlinkyInstance.GetComponent<CubeJumper.Scripts.Slinky.SlinkingBehaviour>().TargetCube.name + (level.SlinkyInstance.IsUpRight ? ", upright" : ", upside down");
                    // Cube tops are grouped by colour as RGB hex with alpha dropped, giving for
                    // example "#AABBCC x3, #112233 x9".
                    values["cube tops"] = string.Join(", ", cubes.GroupBy(c => "#" + ColorUtility.ToHtmlStringRGB(c.TopColor)).Select(g => g.Key + " x" + g.Count()));
                }
            }
            var menuCube = UnityEngine.Object.FindObjectOfType<CubeJumper.Scripts.Cube.MenuCube>();
            if (menuCube != null) values["menu cube top"] = "#" + ColorUtility.ToHtmlStringRGB(menuCube.TopColor);
            // Toggles are grouped by name with trailing digits removed. SoundBar1 to SoundBar10
            // become one SoundBar entry such as "4 of 10 on", while a lone toggle such as
            // MuteMusic reads on or off.
            foreach (var group in UnityEngine.Object.FindObjectsOfType<Toggle>().GroupBy(t => Regex.Replace(t.name, "[0-9]+$", "")))
            {
                values[group.Key] = group.Count() == 1 ? (group.First().isOn ? "on" : "off") : group.Count(t => t.isOn) + " of " + group.Count() + " on";
            }
            // Menu buttons are grouped the same way, and a group lists the digit suffixes of its
            // unlocked members. With only TrainingLevel1 unlocked, the group reads "open 1"; a
            // group with none unlocked reads "open " with nothing after it. A single button reads
            // locked or open.
            foreach (var group in UnityEngine.Object.FindObjectsOfType<MenuButtonMainController>().GroupBy(b => Regex.Replace(b.name, "[0-9]+$", "")))
            {
                values[group.Key] = group.Count() == 1 ? (group.First().Locked ? "locked" : "open")
                    : "open " + string.Join(",", group.Where(b => !b.Locked).Select(b => b.name.Substring(group.Key.Length)));
            }
            // Every Text is keyed by its object name, so a Text named like an earlier key
            // overwrites that key, and of two Texts with the same name the one found last wins.
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>()) values[text.name] = text.text;
            // Only interactable buttons without a Toggle are listed, which keeps the Settings
            // volume bars out of this entry.
            values["buttons"] = string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.IsInteractable() && b.GetComponent<Toggle>() == null).Select(b => b.name));
            string file = Path.Combine(Application.persistentDataPath, "UserSettings.xml");
            // With no saved file the key is absent, so PrintChanges reports it as gone or new.
            // Only XML parse errors are caught and shown as "unreadable".
            if (File.Exists(file))
            {
                try
                {
                    var saved = System.Xml.Linq.XDocument.Load(file).Root;
                    values["saved UserSettings.xml"] = string.Join(", ", saved.Elements().Select(e => e.Name.LocalName + " " + e.Value));
                }
                catch (System.Xml.XmlException)
                {
                    values["saved UserSettings.xml"] = "unreadable";
                }
            }
            return values;
        }

        /// <summary>
        /// Always prints a decimal point, with one or two decimals: 1 gives "1.0", 0.5 gives "0.5"
        /// and 0.333 gives "0.33".
        /// </summary>
        private static string F(float value) { return value.ToString("0.0#", System.Globalization.CultureInfo.InvariantCulture); }
    }
}
