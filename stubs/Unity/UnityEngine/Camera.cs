// Stand-in for the Unity engine (not Unity's code): Camera and Screen, written from Unity's documented behaviour.
// A camera holds its settings and draws nothing; screen points map to the world through a plain pinhole projection.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    // The stand-in's screen has fixed settings.
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] internal float m_FieldOfView = 60f;
        [SerializeField] internal float m_NearClipPlane = 0.3f;
        [SerializeField] internal float m_FarClipPlane = 1000f;
        [SerializeField] internal CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] internal Color m_BackGroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] internal RenderTexture m_TargetTexture;

        // The first enabled camera, active in the hierarchy, whose object is tagged "MainCamera".
        public static Camera main =>
            EngineLoop.LiveObjects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
                .SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public Color backgroundColor { get => m_BackGroundColor; set => m_BackGroundColor = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

        public void Render() { }

        // x and y in pixels of the target (the screen, or the target texture), z the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float w = targetTexture ? targetTexture.width : Screen.width, h = targetTexture ? targetTexture.height : Screen.height;
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (position.x / w * 2f - 1f) * tanHalf * (w / h) * position.z;
            float y = (position.y / h * 2f - 1f) * tanHalf * position.z;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }
    }
}
