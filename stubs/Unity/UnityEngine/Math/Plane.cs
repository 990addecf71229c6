// Stand-in for the Unity engine (not Unity's code): Plane, written from Unity's documented behaviour.
namespace UnityEngine
{
    public struct Plane
    {
        Vector3 m_Normal;
        float m_Distance;

        /// <summary>The plane through a, b and c; its normal is the cross product of (b - a) and (c - a), normalised.</summary>
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            m_Normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
            m_Distance = -Vector3.Dot(m_Normal, a);
        }

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = Vector3.Normalize(inNormal);
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Vector3 normal => m_Normal;
        public float distance => m_Distance;

        /// <summary>Where along the ray it meets the plane; false when it runs parallel or the plane is behind it.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, m_Normal);
            enter = 0f;
            if (Mathf.Abs(along) < 1e-6f) return false;
            enter = -(Vector3.Dot(ray.origin, m_Normal) + m_Distance) / along;
            return enter > 0f;
        }

        /// <summary>True when the point is on the side the normal points to.</summary>
        public bool GetSide(Vector3 point) => Vector3.Dot(m_Normal, point) + m_Distance > 0f;
    }
}
