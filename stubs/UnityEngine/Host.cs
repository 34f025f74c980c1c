// Stand-in for the Unity engine (UnityEngine): the player loop. Host is not a Unity type; it is the
// one stand-in-only class through which the host program (example/, tests) registers scenes and
// assets and runs frames on simulated time. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<(Object target, float time)> pendingDestroys = new List<(Object, float)>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly List<Coroutine> endOfFrame = new List<Coroutine>();
        private static string pendingScene;
        private static AsyncOperation pendingOperation;
        internal static int activeSceneHandle;
        internal static string activeSceneName = "";

        /// <summary>Exceptions the scripts threw inside messages and coroutines; logged, and the frame goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Simulated seconds one frame lasts before Time.timeScale.</summary>
        public static float FrameStep = 1f / 30f;
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action builder) { sceneBuilders[name] = builder; }
        /// <summary>
        /// A prefab or other asset Resources.Load returns. A GameObject built for it (built inactive)
        /// leaves the scene: it is active as a prefab is, but never runs and is found by nothing.
        /// </summary>
        public static void RegisterAsset(string name, Object asset)
        {
            assets[name] = asset;
            if (asset is GameObject go)
            {
                MarkAsset(go);
                go.SetActiveUnchecked(true);
            }
        }

        private static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children) MarkAsset(child.gameObject);
        }
        internal static Object FindAsset(string name) { return assets.TryGetValue(name, out Object o) ? o : null; }

        /// <summary>Destroys every object and forgets scenes, assets, input and time: a fresh player.</summary>
        public static void Reset()
        {
            // OnDestroy handlers may make new objects (a singleton found missing); those go too.
            for (int round = 0; round < 3 && objects.Count > 0; round++)
            {
                foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            }
            objects.Clear();
            pendingDestroys.Clear();
            sceneBuilders.Clear();
            assets.Clear();
            endOfFrame.Clear();
            Exceptions.Clear();
            pendingScene = null;
            pendingOperation = null;
            activeSceneName = "";
            activeSceneHandle = 0;
            FrameCount = 0;
            FrameStep = 1f / 30f;
            QuitRequested = false;
            Time.Reset();
            // A fresh player draws the same random numbers every time.
            Random.InitState(0);
            Input.Reset();
            Physics.Reset();
            SocialPlatforms.LocalPlatform.ResetAll();
            Monetization.Monetization.Reset();
        }

        /// <summary>Loads a scene at once, as the player does with its first scene.</summary>
        public static void LoadScene(string name)
        {
            SceneManager.LoadSceneAsync(name);
            FinishSceneLoad();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        public static void RunSeconds(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameStep / 2;
            while (Time.unscaledTime < end && !QuitRequested) Frame();
        }

        /// <summary>Runs frames until the condition holds or the seconds run out; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end || QuitRequested) return false;
                Frame();
            }
            return true;
        }

        private static void Frame()
        {
            FrameCount++;
            Time.Advance(FrameStep);
            Input.BeginFrame();
            // Physics is stepped exactly once per frame here, however long the frame is; Unity's
            // player runs its fixed-timestep physics zero or more times per frame to keep pace
            // with time.
            Physics.Simulate();
            foreach (MonoBehaviour mb in Running())
            {
                if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Messages.Send(mb, "Start", null); }
            }
            foreach (MonoBehaviour mb in Running())
            {
                if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, "Update", null);
            }
            foreach (MonoBehaviour mb in Running()) foreach (Coroutine co in mb.coroutines.ToArray()) co.Tick();
            Animator.UpdateAll();
            foreach (MonoBehaviour mb in Running())
            {
                if (mb.started && mb.isActiveAndEnabled) Messages.Send(mb, "LateUpdate", null);
            }
            foreach (Coroutine co in endOfFrame.ToArray()) { endOfFrame.Remove(co); co.Resume(); }
            foreach (var pending in pendingDestroys.ToArray())
            {
                if (pending.time > Time.time) continue;
                pendingDestroys.Remove(pending);
                DestroyNow(pending.target);
            }
            Input.EndFrame();
            FinishSceneLoad();
        }

        private static IEnumerable<MonoBehaviour> Running()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (Object.IsNull(go) || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !Object.IsNull(mb) && mb.awoken) yield return mb;
                }
            }
        }

        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => !Object.IsNull(g)).ToArray(); }

        internal static void Register(GameObject go)
        {
            go.sceneHandle = activeSceneHandle;
            objects.Add(go);
        }

        internal static void Activate(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Messages.Send(c, "Awake", null);
            }
            if (c is Behaviour b && b.enabled && !Object.IsNull(c) && c.gameObject.activeInHierarchy)
            {
                Messages.Send(c, "OnEnable", null);
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!Object.IsNull(c)) Activate(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) ActivateTree(child.gameObject);
            }
        }

        internal static void Deactivate(GameObject go, bool setFlag = true)
        {
            if (setFlag && !go.activeSelf) return;
            if (go.activeInHierarchy || !setFlag) DisableTree(go);
            if (setFlag) go.SetActiveUnchecked(false);
        }

        private static void DisableTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && b.enabled && c.awoken && !Object.IsNull(c)) Messages.Send(c, "OnDisable", null);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) DisableTree(child.gameObject);
            }
        }

        internal static void ScheduleDestroy(Object target, float t)
        {
            pendingDestroys.Add((target, Time.time + Math.Max(0, t)));
        }

        internal static void DestroyNow(Object target)
        {
            if (Object.IsNull(target)) return;
            if (target is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.isDestroyed = true;
                objects.Remove(go);
            }
            else if (target is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else target.isDestroyed = true;
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (Object.IsNull(c)) return;
            if (active && c is Behaviour b && b.enabled && c.awoken) Messages.Send(c, "OnDisable", null);
            if (c.awoken) Messages.Send(c, "OnDestroy", null);
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            c.isDestroyed = true;
        }

        internal static void RequestScene(string name, AsyncOperation operation)
        {
            pendingScene = name;
            pendingOperation = operation;
        }

        internal static bool HasScene(string name) { return sceneBuilders.ContainsKey(name); }

        private static void FinishSceneLoad()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            AsyncOperation operation = pendingOperation;
            pendingScene = null;
            pendingOperation = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (!Object.IsNull(go) && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            }
            pendingDestroys.RemoveAll(p => Object.IsNull(p.target));
            activeSceneHandle++;
            activeSceneName = name;
            sceneBuilders[name]();
            try
            {
                operation.Complete();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Log(string line) { Console.WriteLine(line); }
    }
}
