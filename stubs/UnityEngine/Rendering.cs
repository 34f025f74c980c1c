// Stand-in for the Unity engine (UnityEngine): renderers, materials, textures, particles, lights,
// cameras and audio. Nothing is drawn or played: each keeps the values set on it. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The stub keeps only these four formats, while Unity's TextureFormat has many more.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            // A new texture is filled with a grey-white, as Unity's are before SetPixels.
            pixels = Enumerable.Repeat(new Color(205 / 255f, 205 / 255f, 205 / 255f, 205 / 255f), width * height).ToArray();
        }

        public TextureFormat format { get; private set; }

        /// <summary>Row y counts from the bottom of the image, as in Unity.</summary>
        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        /// <summary>
        /// A shorter or longer array copies only as many colors as both arrays hold, while Unity
        /// rejects an array whose length is not width times height.
        /// </summary>
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        /// <summary>
        /// Does nothing here, while Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Unity clamps coordinates outside the texture to its edge.
        private int Index(int x, int y) { return Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1); }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static void SetGlobalInt(string name, int value) { globals[name] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static float GetGlobalFloat(string name) { return globals.TryGetValue(name, out object v) ? Convert.ToSingle(v) : 0f; }
        public static int GetGlobalInt(string name) { return globals.TryGetValue(name, out object v) ? Convert.ToInt32(v) : 0; }
        public static Vector4 GetGlobalVector(string name) { return globals.TryGetValue(name, out object v) ? (Vector4)v : default(Vector4); }
    }

    /// <summary>Named shader values, shared by Material and MaterialPropertyBlock.</summary>
    public class PropertyValues
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetInt(string name, int value) { values[name] = value; }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public Color GetColor(string name) { return values.TryGetValue(name, out object v) && v is Color c ? c : default(Color); }
        public float GetFloat(string name) { return values.TryGetValue(name, out object v) ? Convert.ToSingle(v) : 0f; }
        public int GetInt(string name) { return values.TryGetValue(name, out object v) ? Convert.ToInt32(v) : 0; }
        public Vector4 GetVector(string name) { return values.TryGetValue(name, out object v) && v is Vector4 x ? x : default(Vector4); }
        public bool HasProperty(string name) { return values.ContainsKey(name); }
        internal void CopyTo(PropertyValues other)
        {
            other.values.Clear();
            foreach (var pair in values) other.values[pair.Key] = pair.Value;
        }
    }

    public class Material : Object
    {
        private readonly PropertyValues properties = new PropertyValues();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            source.properties.CopyTo(properties);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return properties.values.TryGetValue("_MainTex", out object t) ? (Texture)t : null; } set { SetTexture("_MainTex", value); } }

        public void SetColor(string name, Color value) { properties.SetColor(name, value); }
        public void SetFloat(string name, float value) { properties.SetFloat(name, value); }
        public void SetInt(string name, int value) { properties.SetInt(name, value); }
        public void SetVector(string name, Vector4 value) { properties.SetVector(name, value); }
        public void SetTexture(string name, Texture value) { properties.SetTexture(name, value); }
        public Color GetColor(string name) { return properties.GetColor(name); }
        public float GetFloat(string name) { return properties.GetFloat(name); }
        public bool HasProperty(string name) { return properties.HasProperty(name); }
    }

    public sealed class MaterialPropertyBlock : PropertyValues
    {
        public void Clear() { values.Clear(); }
    }

    public class Renderer : Component
    {
        private readonly PropertyValues block = new PropertyValues();
        private Material[] shared = { new Material((Shader)null) { name = "Default-Material" } };
        private bool ownsMaterials;

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Only the enabled flag and activity count here, while Unity reports whether any camera
        /// currently renders this renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; }

        public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { shared = new[] { value }; ownsMaterials = false; } }
        public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); ownsMaterials = false; } }

        /// <summary>As in Unity, the first read makes this renderer its own copies of the materials.</summary>
        public Material material
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { shared = new[] { value }; ownsMaterials = true; }
        }

        public Material[] materials
        {
            get
            {
                if (!ownsMaterials)
                {
                    shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    ownsMaterials = true;
                }
                return shared;
            }
            set { shared = (Material[])value.Clone(); ownsMaterials = true; }
        }

        /// <summary>A renderer draws its object's collider-sized unit box; its bounds follow the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { properties.CopyTo(block); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { block.CopyTo(dest); }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        /// <summary>
        /// Empty here, while Unity's Clear removes every point of the trail.
        /// </summary>
        public void Clear() { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isStopped { get { return !isPlaying && !isPaused; } }
        public bool isEmitting { get { return isPlaying; } }
        /// <summary>
        /// Neither value ever changes here except that Clear sets particleCount to 0, since nothing
        /// is emitted or simulated; in Unity both grow while the system plays.
        /// </summary>
        public int particleCount { get; private set; }
        public float time { get; private set; }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            isPlaying = true;
            isPaused = false;
            if (withChildren) foreach (ParticleSystem child in Children()) child.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            isPlaying = false;
            isPaused = false;
            if (withChildren) foreach (ParticleSystem child in Children()) child.Stop(false);
        }
        /// <summary>
        /// Pauses only this system, while Unity's Pause also pauses child systems by default.
        /// </summary>
        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
        /// <summary>
        /// Clears only this system, while Unity's Clear also clears child systems by default.
        /// </summary>
        public void Clear() { particleCount = 0; }

        private IEnumerable<ParticleSystem> Children()
        {
            return GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);
        }
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 velocity { get; internal set; }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            // Falls back to any camera when none is tagged MainCamera, while Unity gives null
            // then.
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? FindObjectOfType<Camera>(); }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>Perspective projection onto Screen; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            if (orthographic) halfHeight = orthographicSize;
            float depth = orthographic ? 1 : local.z;
            float ndcX = local.x / (depth * halfHeight * aspect);
            float ndcY = local.y / (depth * halfHeight);
            return new Vector3((ndcX + 1) / 2 * Screen.width, (ndcY + 1) / 2 * Screen.height, local.z);
        }

        /// <summary>
        /// Always builds a perspective ray from the camera's position, even for an orthographic
        /// camera, where Unity casts parallel rays from points on the near plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float halfHeight = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float ndcX = position.x / Screen.width * 2 - 1, ndcY = position.y / Screen.height * 2 - 1;
            Vector3 dir = new Vector3(ndcX * halfHeight * aspect, ndcY * halfHeight, 1);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
        /// <summary>
        /// Takes a length in seconds, while Unity's AudioClip.Create takes sample count, channels
        /// and frequency.
        /// </summary>
        public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public float time { get; set; }

        /// <summary>
        /// Time never advances and isPlaying stays true after the clip's length has passed, while
        /// Unity stops a clip that does not loop at its end.
        /// </summary>
        public void Play() { isPlaying = clip != null; isPaused = false; time = 0; }
        public void Stop() { isPlaying = false; isPaused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void UnPause() { if (isPaused) { isPlaying = true; isPaused = false; } }
    }
}
