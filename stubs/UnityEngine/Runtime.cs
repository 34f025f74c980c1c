// Stand-in for the Unity engine (UnityEngine): time, coroutines, scenes, resources, application,
// debug, screen and input, on the simulated clock of Host. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            unscaledTime += step;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float seconds;
        private float until = -1;
        public WaitForSecondsRealtime(float time) { seconds = time; }
        /// <summary>Counts from when a coroutine starts waiting on it, each time it is waited on.</summary>
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.unscaledTime + seconds;
                if (Time.unscaledTime < until) return true;
                until = -1;
                return false;
            }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    /// <summary>A running coroutine: a stack of IEnumerators, resumed by the frame loop.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private float waitUntilTime = -1;
        private Coroutine waitingFor;
        private bool atEndOfFrame;
        private int yieldedFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
            Host.endOfFrame.Remove(this);
        }

        /// <summary>Called once a frame after Update: resumes when what it waits for is over.</summary>
        internal void Tick()
        {
            if (done || atEndOfFrame || yieldedFrame == Host.FrameCount) return;
            if (waitingFor != null && !waitingFor.done) return;
            if (waitUntilTime >= 0 && Time.time < waitUntilTime) return;
            if (stack.Count > 0 && stack.Peek() is CustomYieldInstruction wait)
            {
                if (wait.keepWaiting) return;
                stack.Pop();
            }
            Advance();
        }

        internal void Resume()
        {
            atEndOfFrame = false;
            Advance();
        }

        internal void Advance()
        {
            waitUntilTime = -1;
            waitingFor = null;
            yieldedFrame = Host.FrameCount;
            while (!done)
            {
                if (stack.Count == 0) { Stop(); return; }
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                object current = top.Current;
                switch (current)
                {
                    case null:
                        return;
                    case WaitForSeconds w:
                        waitUntilTime = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        atEndOfFrame = true;
                        Host.endOfFrame.Add(this);
                        return;
                    case CustomYieldInstruction c:
                        if (!c.keepWaiting) continue;
                        stack.Push(c);
                        return;
                    case Coroutine other:
                        waitingFor = other;
                        return;
                    case AsyncOperation op:
                        stack.Push(new WaitWhile(() => !op.isDone));
                        return;
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes { get { return data; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
    }

    public static class Resources
    {
        /// <summary>A file Resources/name.* beside the program is a TextAsset; else an asset the host registered.</summary>
        public static Object Load(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            string dir = Path.GetDirectoryName(Path.Combine(folder, path));
            if (Directory.Exists(dir))
            {
                string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return Host.FindAsset(path);
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public static class Application
    {
        private static string dataPath;

        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CubeJumper");
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity's persistentDataPath is read-only; this setter lets a caller use another
            // folder.
            set { dataPath = value; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            Host.Log("[Application] Quit");
            Host.QuitRequested = true;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always false here, while Unity gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Host.Log(message?.ToString()); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception)
        {
            Host.Exceptions.Add(exception);
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Plain writable fields with fixed starting values here, while Unity's Screen.width and
        /// height are read-only and follow the real display.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public enum KeyCode { None = 0, E = 101, R = 114 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly Queue<Vector2> queuedTouches = new Queue<Vector2>();
        private static readonly Queue<Vector2> queuedClicks = new Queue<Vector2>();
        private static readonly List<Touch> touches = new List<Touch>();
        private static bool mouseDown;

        public static bool mousePresent { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        /// <summary>
        /// Only button 0 can ever be reported as pressed here, while Unity also reports the right
        /// and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        /// <summary>No keyboard is attached, so no key is ever released.</summary>
        public static bool GetKeyUp(KeyCode key) { return false; }

        /// <summary>Host only: a touch at a screen point in the next frame.</summary>
        public static void QueueTouch(Vector2 screenPoint) { queuedTouches.Enqueue(screenPoint); }
        /// <summary>Host only: a left mouse press at a screen point in the next frame.</summary>
        public static void QueueMouseDown(Vector2 screenPoint) { queuedClicks.Enqueue(screenPoint); }

        internal static void BeginFrame()
        {
            if (queuedTouches.Count > 0)
            {
                // At most one queued touch starts per frame, and it lasts that single frame in
                // phase Began, while a Unity touch persists as Moved or Stationary until it
                // reaches Ended.
                touches.Add(new Touch { position = queuedTouches.Dequeue(), phase = TouchPhase.Began });
            }
            if (queuedClicks.Count > 0)
            {
                mouseDown = true;
                mousePosition = queuedClicks.Dequeue();
            }
        }

        internal static void EndFrame()
        {
            touches.Clear();
            mouseDown = false;
        }

        internal static void Reset()
        {
            queuedTouches.Clear();
            queuedClicks.Clear();
            EndFrame();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int handle { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Host.activeSceneName, handle = Host.activeSceneHandle }; }

        /// <summary>The load happens at the end of the frame: every object not kept is destroyed, the host's builder runs.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Host.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var operation = new AsyncOperation();
            Host.RequestScene(sceneName, operation);
            return operation;
        }

    }
}
