// Stand-in for the Unity engine (not Unity's code): Camera and Shader's global values, written from Unity's documented behaviour.
// A camera holds its settings and draws nothing; screen points map to the world through a plain pinhole projection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        [SerializeField] internal float m_FieldOfView = 60f;
        [SerializeField] internal float m_NearClipPlane = 0.3f;
        [SerializeField] internal float m_FarClipPlane = 1000f;
        [SerializeField] internal CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] internal Color m_BackGroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] internal RenderTexture m_TargetTexture;
        [SerializeField] internal Rect m_NormalizedViewPortRect = new Rect(0f, 0f, 1f, 1f);

        // The first enabled camera, active in the hierarchy, whose object is tagged "MainCamera".
        public static Camera main =>
            EngineLoop.LiveObjects.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                .SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public Color backgroundColor { get => m_BackGroundColor; set => m_BackGroundColor = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public Rect rect { get => m_NormalizedViewPortRect; set => m_NormalizedViewPortRect = value; }

        public void Render() { }

        // x and y in pixels of the target (the screen, or the target texture), z the distance in front of the camera;
        // the camera sees the part of the target that rect gives (normalized, clipped to the target).
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float tw = targetTexture ? targetTexture.width : Screen.width, th = targetTexture ? targetTexture.height : Screen.height;
            Rect r = rect;
            float x0 = Mathf.Clamp01(r.x) * tw, x1 = Mathf.Clamp01(r.x + r.width) * tw;
            float y0 = Mathf.Clamp01(r.y) * th, y1 = Mathf.Clamp01(r.y + r.height) * th;
            float w = Math.Max(x1 - x0, 1f), h = Math.Max(y1 - y0, 1f);
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = ((position.x - x0) / w * 2f - 1f) * tanHalf * (w / h) * position.z;
            float y = ((position.y - y0) / h * 2f - 1f) * tanHalf * position.z;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }

        // The ray from the camera through the screen point.
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, ScreenToWorldPoint(new Vector3(pos.x, pos.y, 1f)) - transform.position);
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Vector4> globalVectors = new Dictionary<string, Vector4>();

        public static void SetGlobalVector(string name, Vector4 value) => globalVectors[name] = value;

        // A name never set reads as zero.
        public static Vector4 GetGlobalVector(string name) => globalVectors.TryGetValue(name, out var v) ? v : Vector4.zero;

        internal static void Reset() => globalVectors.Clear();
    }
}
