using UnityEngine;
namespace Sollevik.Core.Math
{
    public static class MathUtilities
    {
        /// <summary>Whether b lies within range of a (in the plane).</summary>
        public static bool IsInRange(this Vector2 a, Vector2 b, float range)
        {
            return (a - b).sqrMagnitude <= range * range;
        }

        /// <summary>Whether b lies within range of a, z included.</summary>
        public static bool IsInRange(Vector3 a, Vector3 b, float range)
        {
            return (a - b).sqrMagnitude <= range * range;
        }

        /// <summary>The point on the unit circle at the angle (degrees, counter-clockwise from the x axis).</summary>
        public static Vector2 kreisPosition(float angle)
        {
            float radians = angle * Mathf.Deg2Rad;
            return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
        }

        public static Vector3 RandomVector(Vector3 min, Vector3 max)
        {
            return new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
        }
    }
}
