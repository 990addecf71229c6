// Stand-in for the Unity engine (not Unity's code): render settings, lights, materials, textures, sprites, renderers and gizmos hold their values; nothing is drawn.
namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }

    public struct SphericalHarmonicsL2
    {
        float[] coefficients;

        public float this[int rgb, int coefficient]
        {
            get => coefficients == null ? 0f : coefficients[rgb * 9 + coefficient];
            set { coefficients ??= new float[27]; coefficients[rgb * 9 + coefficient] = value; }
        }
    }
}

namespace UnityEngine
{
    using System;
    using System.Linq;
    using UnityEngine.Rendering;

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public class Texture : Object
    {
        /// <summary>
        /// Any texture's width and height can be set here. In Unity, the base Texture's setters
        /// throw, and only kinds such as RenderTexture accept a new size.
        /// </summary>
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    // A material holds the values set on it by name; it has the properties that have been set (no shader declares any).
    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> properties = new System.Collections.Generic.Dictionary<string, object>();

        public bool HasProperty(string name) => properties.ContainsKey(name);
        public Texture GetTexture(string name) => properties.TryGetValue(name, out var value) ? value as Texture : null;
        public void SetTexture(string name, Texture value) => properties[name] = value;
        public float GetFloat(string name) => properties.TryGetValue(name, out var value) && value is float f ? f : 0f;
        public void SetFloat(string name, float value) => properties[name] = value;
        public Color GetColor(string name) => properties.TryGetValue(name, out var value) && value is Color c ? c : default;
        public void SetColor(string name, Color value) => properties[name] = value;
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    // A colour gradient with its colour keys (blend mode: linear); a new gradient is white to white, as in Unity.
    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// The same array is handed out and kept, so changing an element read from colorKeys
        /// changes the gradient. Unity's getter returns a copy, and its setter copies the keys in.
        /// </summary>
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };

        /// <summary>
        /// The result's alpha comes from the colour keys' own alpha, blended like the other
        /// channels. Unity ignores that alpha and takes alpha from separate alpha keys, which this
        /// stub does not have.
        /// </summary>
        public Color Evaluate(float time)
        {
            var keys = colorKeys.OrderBy(k => k.time).ToArray();
            if (time <= keys[0].time) return keys[0].color;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Color.Lerp(keys[i - 1].color, keys[i].color, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].color;
        }
    }
    public class Light : Behaviour
    {
        [SerializeField] internal float m_Range = 10f;

        public float range { get => m_Range; set => m_Range = value; }
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public class ReflectionProbe : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public sealed class Sprite : Object
    {
        // The stand-in's own (Unity makes sprites from imported art): a blank placeholder sprite.
        public Sprite() { }
    }

    // A renderer is a Component with its own enabled flag (not a Behaviour), as in Unity.
    public class Renderer : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        [SerializeField] internal Material[] m_Materials = new Material[0];

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])(value ?? new Material[0]).Clone(); }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] internal Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get; set; } = Color.white;
    }

    // Gizmos are drawn by the editor only: no-ops.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    // Nothing is drawn: a mesh drawn for a frame leaves no trace.
    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
    }

    // No global illumination is baked or drawn: updating the environment lighting does nothing here.
    public static class DynamicGI
    {
        public static void UpdateEnvironment() { }
    }

    public static class RenderSettings
    {
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; }
        public static Color ambientLight { get; set; }
        public static AmbientMode ambientMode { get; set; }
        public static SphericalHarmonicsL2 ambientProbe { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Texture customReflectionTexture { get; set; }
        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static int defaultReflectionResolution { get; set; }
        public static float flareFadeSpeed { get; set; }
        public static float flareStrength { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogEndDistance { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogStartDistance { get; set; }
        public static float haloStrength { get; set; }
        public static int reflectionBounces { get; set; }
        public static float reflectionIntensity { get; set; }
        public static Material skybox { get; set; }
        public static Color subtractiveShadowColor { get; set; }
        public static Light sun { get; set; }

        static RenderSettings() => Reset();

        // The lighting of a new scene.
        internal static void Reset()
        {
            ambientEquatorColor = default; ambientGroundColor = default; ambientIntensity = 1f; ambientLight = default;
            ambientMode = default; ambientProbe = default; ambientSkyColor = default; customReflectionTexture = default;
            defaultReflectionMode = default; defaultReflectionResolution = 128; flareFadeSpeed = 3f; flareStrength = 1f; fog = default;
            fogColor = Color.gray; fogDensity = 0.01f; fogEndDistance = 300f; fogMode = FogMode.ExponentialSquared;
            fogStartDistance = default; haloStrength = 0.5f; reflectionBounces = 1; reflectionIntensity = 1f; skybox = default;
            subtractiveShadowColor = default; sun = default;
        }
    }
}
