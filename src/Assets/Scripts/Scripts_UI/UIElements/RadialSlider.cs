/*
 * Turns a drag into a Z rotation of rotatingObject. The pointer's angle around the object's
 * position, in degrees, is clamped to angle_min..angle_max and applied as the object's rotation.
 * ClampRotation is a separate static helper that clamps a quaternion's per-axis angles.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Essentials.UI.UIElements
{
    public class RadialSlider : MonoBehaviour, IPointerDownHandler, IDragHandler
    {
        public Transform rotatingObject;
        public float angle;
        public int angle_min;
        public int angle_max;

        public void OnDrag(PointerEventData eventData)
        {
            // eventData.position is in screen pixels, and the object's world x and y are
            // subtracted from it directly.
            Vector2 v = eventData.position - new Vector2(rotatingObject.position.x, rotatingObject.position.y);

            angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg; //reaches the atan2 function and multiplies it by 57.29578 which results in the conversion

            // Atan2 gives -180..180. Moving values below -90 up by 360 gives a continuous
            // -90..270, so -135 (down-left) becomes 225 and limits can span the left side without
            // a jump at ±180.
            if (angle < -90)
                angle += 360;

            // Example: with limits 0..180, a pointer at -45 is held at 0.
            angle = Mathf.Clamp(angle, angle_min, angle_max);

            Quaternion targetRotation = Quaternion.Euler(new Vector3(0, 0, angle));

            rotatingObject.rotation = targetRotation;
        }

        /// <summary>
        /// Dividing by w makes each component the tangent of half that axis's angle, and w must be
        /// non-zero. Example: a 90° turn about X gives x/w = 1 and 2·atan(1) = 90°. Clamped to 60°,
        /// x becomes tan(30°) ≈ 0.577 before normalising.
        /// </summary>
        public static Quaternion ClampRotation(Quaternion q, Vector3 bounds_min, Vector3 bounds_max)
        {

            q.x /= q.w;
            q.y /= q.w;
            q.z /= q.w;
            q.w = 1;

            // Quaternion to Euler to clamp and then back again
            float angleX = 2 * Mathf.Rad2Deg * Mathf.Atan(q.x);
            angleX = Mathf.Clamp(angleX, bounds_min.x, bounds_max.x);

            q.x = Mathf.Tan(Mathf.Deg2Rad / 2 * angleX);

            float angleY = 2 * Mathf.Rad2Deg * Mathf.Atan(q.y);
            angleY = Mathf.Clamp(angleY, bounds_min.y, bounds_max.y);
            q.y = Mathf.Tan(Mathf.Deg2Rad / 2 * angleY);

            float angleZ = 2 * Mathf.Rad2Deg * Mathf.Atan(q.z);
            angleZ = Mathf.Clamp(angleZ, bounds_min.z, bounds_max.z);
            q.z = Mathf.Tan(Mathf.Deg2Rad / 2 * angleZ);

            return q.normalized;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            return;
        }
    }
}
