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
            Vector2 v = eventData.position - new Vector2(rotatingObject.position.x, rotatingObject.position.y);

            angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg; //reaches the atan2 function and multiplies it by 57.29578 which results in the conversion

            if (angle < -90)
                angle += 360;

            angle = Mathf.Clamp(angle, angle_min, angle_max);

            Quaternion targetRotation = Quaternion.Euler(new Vector3(0, 0, angle));

            rotatingObject.rotation = targetRotation;
        }

        public static Quaternion ClampRotation(Quaternion q, Vector3 bounds_min, Vector3 bounds_max)
        {

            q.x /= q.w;
            q.y /= q.w;
            q.z /= q.w;
            q.w = 1;

            // Quaternion to Euler to clamp and then back again
            float angleX = 114.59156f * Mathf.Atan(q.x); // 2*Rad2Deg
            angleX = Mathf.Clamp(angleX, bounds_min.x, bounds_max.x);

            q.x = Mathf.Tan(0.0087266462f * angleX); // Deg2Rad/2

            float angleY = 114.59156f * Mathf.Atan(q.y); // 2*Rad2Deg
            angleY = Mathf.Clamp(angleY, bounds_min.y, bounds_max.y);
            q.y = Mathf.Tan(0.0087266462f * angleY); // Deg2Rad/2

            float angleZ = 114.59156f * Mathf.Atan(q.z); // 2*Rad2Deg
            angleZ = Mathf.Clamp(angleZ, bounds_min.z, bounds_max.z);
            q.z = Mathf.Tan(0.0087266462f * angleZ); // Deg2Rad/2

            return q.normalized;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            return;
        }
    }
}
