// Stand-in for the Unity engine (UnityEngine): a plain Animator. Play(state) starts the clip of that
// name from the controller the host gave it; clips are blank placeholders with a name, a length and
// events, and a playing clip sends its events to the GameObject as it passes them. Not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public string stringParameter { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public bool isLooping { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        /// <summary>The stand-in's own transitions: when a clip that does not loop ends, the state named here plays.</summary>
        public Dictionary<string, string> nextStates { get; } = new Dictionary<string, string>();
    }

    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> hashes = new Dictionary<int, string>();
        private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        private AnimationClip current;
        private float clipTime;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public string CurrentState { get { return current == null ? null : current.name; } }

        public static int StringToHash(string name)
        {
            int hash = name.GetHashCode();
            hashes[hash] = name;
            return hash;
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        /// <summary>
        /// This stub ignores the layer argument, and a state name that no clip has clears the
        /// current clip, stopping playback and events. Unity instead plays on the given layer and,
        /// for an unknown state, logs a warning and keeps the current state.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            AnimationClip clip = runtimeAnimatorController == null ? null
                : runtimeAnimatorController.animationClips.FirstOrDefault(c => c.name == stateName);
            current = clip;
            clipTime = clip == null ? 0 : normalizedTime * clip.length;
        }

        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            string name;
            if (hashes.TryGetValue(stateNameHash, out name)) Play(name, layer, normalizedTime);
            else if (runtimeAnimatorController != null && stateNameHash >= 0 && stateNameHash < runtimeAnimatorController.animationClips.Length && layer >= 0)
            {
                // A raw index names the layer's default state: its first clip.
                Play(runtimeAnimatorController.animationClips[0].name, layer, normalizedTime);
            }
        }

        /// <summary>
        /// Weights are stored here but nothing reads them, so they change no playback, unlike
        /// Unity, where a layer's weight scales its effect.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        internal static void UpdateAll()
        {
            foreach (Animator a in FindObjectsOfType<Animator>()) a.Advance();
        }

        private void Advance()
        {
            if (current == null) return;
            float step = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            if (step <= 0) return;
            float from = clipTime, to = clipTime + step;
            AnimationClip clip = current;
            clipTime = to;
            foreach (AnimationEvent e in clip.events.OrderBy(e => e.time))
            {
                if (e.time < from || e.time >= to || (e.time == 0 && from > 0)) continue;
                if (current != clip || !enabled || !gameObject.activeInHierarchy) break;
                foreach (Component c in gameObject.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !IsNull(mb)) Messages.Send(c, e.functionName, ParameterFor(c, e));
                }
            }
            if (current == clip && clip.isLooping && clip.length > 0 && clipTime >= clip.length) clipTime -= clip.length;
            else if (current == clip && clipTime >= clip.length && runtimeAnimatorController.nextStates.TryGetValue(clip.name, out string next)) Play(next);
        }

        private static object ParameterFor(Component c, AnimationEvent e)
        {
            var m = Messages.Find(c.GetType(), e.functionName);
            if (m == null || m.GetParameters().Length == 0) return null;
            System.Type t = m.GetParameters()[0].ParameterType;
            if (t == typeof(int)) return e.intParameter;
            if (t == typeof(string)) return e.stringParameter;
            if (t == typeof(AnimationEvent)) return e;
            return e.floatParameter;
        }
    }
}
