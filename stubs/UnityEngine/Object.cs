// Stand-in for the Unity engine (UnityEngine): the object model. Not Unity's code; it does the
// engine's plain work (components, activation, messages, deferred destroy, instantiate) so the
// project's scripts run unchanged. Only the members the scripts call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model. Each GameObject owns a list of components with its Transform
    /// among them, and activation and destruction go through Host. Engine messages are found by
    /// reflection and invoked by name. Instantiate deep-copies a GameObject tree, then copies
    /// serialized fields, remapping any reference that points inside the copied tree to its copy.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public class Object
    {
        internal bool isDestroyed;
        private string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // This marks the root of any object it is given, whereas Unity keeps only root
            // GameObjects (or components on them) and warns about and ignores a child object.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = (T)Cloner.Clone(original, null, position, rotation);
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                {
                    // As in Unity, disabled components of active objects are found too.
                    if (!type.IsInstanceOfType(c)) continue;
                    found.Add(c);
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        internal bool isAsset;
        internal int sceneHandle;
        private bool active = true;
        private Transform ownTransform;

        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform)) { }
        public GameObject(string name, params Type[] components) : this(name, typeof(Transform))
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            Host.Register(this);
            ownTransform = (Transform)AddComponent(transformType);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return ownTransform; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !isDestroyed && !isAsset && (ownTransform == null || ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) && ownTransform != null) return ownTransform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            if (c is Transform t && ownTransform != null)
            {
                // A RectTransform replaces the plain Transform, as in Unity.
                ownTransform.ReplaceWith(t);
                components[components.IndexOf(ownTransform)] = t;
                ownTransform = t;
            }
            else components.Add(c);
            if (activeInHierarchy) Host.Activate(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !IsNull(c) && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.Where(c => !IsNull(c) && c is T).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(ownTransform, includeInactive, list);
            return list.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            // The walk never checks activeInHierarchy, so components on inactive parents are found
            // too, whereas Unity's GetComponentInParent skips inactive GameObjects by default.
            for (Transform t = ownTransform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            list.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, list);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool wasActive = activeInHierarchy;
            if (!value) { Host.Deactivate(this); active = false; return; }
            active = true;
            if (!wasActive && activeInHierarchy) Host.ActivateTree(this);
        }

        public bool CompareTag(string value) { return tag == value; }

        internal void SetActiveUnchecked(bool value) { active = value; }


        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.Trim('/').Split('/');
                GameObject root = Host.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.transform.parent == null && g.name == parts[0]);
                Transform t = root == null ? null : root.transform.Find(string.Join("/", parts.Skip(1)));
                return parts.Length == 1 ? root : (t == null || !t.gameObject.activeInHierarchy ? null : t.gameObject);
            }
            return Host.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public bool CompareTag(string value) { return owner.CompareTag(value); }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!awoken || owner == null || !owner.activeInHierarchy) return;
                Messages.Send(this, value ? "OnEnable" : "OnDisable", null);
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && owner != null && owner.activeInHierarchy; } }

    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine starts even when the GameObject is inactive, whereas Unity reports an
            // error and starts nothing in that case.
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine co in coroutines.ToArray()) co.Stop(); }

        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>Finds and calls engine messages (Awake, Update, OnCollisionEnter, animation events...) by name.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>A method of that name taking no argument, or with withArgument one argument.</summary>
        internal static MethodInfo Find(Type type, string name, bool withArgument = true)
        {
            if (cache.TryGetValue((type, name + withArgument), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= (withArgument ? 1 : 0) && !m.IsGenericMethodDefinition)
                    .OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
            }
            cache[(type, name + withArgument)] = found;
            return found;
        }


        internal static void Send(Component c, string name, object arg)
        {
            MethodInfo m = Find(c.GetType(), name, arg != null);
            if (m == null) return;
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    /// <summary>Instantiate: a deep copy of a GameObject tree with its components' serialized fields.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields((Component)pair.Value, c, map);
            }
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            if (source.activeSelf) copy.SetActive(true);
            return (Object)map[original];
        }

        private static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            foreach (FieldInfo f in AllFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType());
            copy.SetActiveUnchecked(false);
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyFrom(source.transform);
            foreach (Component c in source.components)
            {
                if (c is Transform || Object.IsNull(c)) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.owner = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.SetActiveUnchecked(child.gameObject.activeSelf);
            }
            return copy;
        }

        private static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(Component) || t == typeof(MonoBehaviour)) continue;
                    yield return f;
                }
            }
        }

        private static bool IsSerialized(FieldInfo f, bool engineType)
        {
            if (f.IsInitOnly || f.IsNotSerialized) return false;
            if (engineType) return true;
            return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
        }

        private static void CopyFields(Component target, Component source, Dictionary<object, object> map)
        {
            bool engineType = source.GetType().Assembly == typeof(Object).Assembly;
            foreach (FieldInfo f in AllFields(source.GetType()))
            {
                if (f.DeclaringType == typeof(Behaviour)) { f.SetValue(target, f.GetValue(source)); continue; }
                if (!IsSerialized(f, engineType)) continue;
                f.SetValue(target, Remap(f.GetValue(source), map));
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Object || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference, such as an instance of a plain serializable class, is shared
            // between the original and the clone here, whereas Unity gives the clone its own copy
            // of such an instance.
            return value;
        }
    }
}
