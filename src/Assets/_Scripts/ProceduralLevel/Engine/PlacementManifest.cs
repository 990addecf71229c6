using UnityEngine;

namespace Sollevik.Utility
{
    /// <summary>
    /// How a level element places its objects: each axis of offset, rotation and scale lies between its min and max,
    /// picked by the random values the element passes; ScaleFactor scales the whole object.
    /// </summary>
    [System.Serializable]
    public class PlacementManifest
    {
        public Vector3 Offset_min;
        public Vector3 Offset_max;
        public Vector3 Rotation_min;
        public Vector3 Rotation_max;
        public Vector3 Scale_min = Vector3.one;
        public Vector3 Scale_max = Vector3.one;
        public float ScaleFactor_min = 1;
        public float ScaleFactor_max = 1;

        public Vector3 _GetOffset(float randomX, float randomY, float randomZ)
        {
            return Lerp(Offset_min, Offset_max, randomX, randomY, randomZ);
        }

        public Vector3 _GetRotation(float randomX, float randomY, float randomZ)
        {
            return Lerp(Rotation_min, Rotation_max, randomX, randomY, randomZ);
        }

        public Vector3 _GetScale(float randomX, float randomY, float randomZ)
        {
            return Lerp(Scale_min, Scale_max, randomX, randomY, randomZ);
        }

        static Vector3 Lerp(Vector3 min, Vector3 max, float x, float y, float z)
        {
            return new Vector3(Mathf.Lerp(min.x, max.x, x), Mathf.Lerp(min.y, max.y, y), Mathf.Lerp(min.z, max.z, z));
        }
    }
}
