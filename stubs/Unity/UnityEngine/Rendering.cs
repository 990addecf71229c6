// Stand-in for the Unity engine (not Unity's code): render settings, lights, materials, textures, sprites, renderers and gizmos hold their values; nothing is drawn.
namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }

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
    using UnityEngine.Rendering;

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class Material : Object { }
    public class Light : Behaviour
    {
        [SerializeField] internal float m_Range = 10f;

        public float range { get => m_Range; set => m_Range = value; }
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
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] internal Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    // Gizmos are drawn by the editor only: no-ops.
    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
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
