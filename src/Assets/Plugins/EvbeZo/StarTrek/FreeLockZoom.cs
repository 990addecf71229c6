/*
 * Zooms a Cinemachine FreeLook camera by scaling each orbit's height and radius from the orbit
 * values read in Awake. A normalised zoom, currentScale in 0..1, maps linearly onto
 * minScale..maxScale, so with the defaults 0 gives half-size orbits and 1 gives orbits 1.5 times
 * as large. A two-finger pinch sets currentScale directly. The mouse wheel moves targetScale
 * instead, and currentScale eases toward it. SetZoom and SetZoomInverted set only targetScale, so
 * their effect arrives through the wheel path.
 */
using UnityEngine;
using Cinemachine;

namespace EvbeZo.StarTrek
{
    public sealed class FreeLockZoom : MonoBehaviour
    {
        public CinemachineFreeLook freelook;
        CinemachineFreeLook.Orbit[] originalOrbits;
        public float minScale = 0.5f;
        public float maxScale = 1.5f;
        public float currentScale = 0.5f;

        public float ZoomSpeed = 10f;
        int delay = 10;
        float touchDist = 0;

        float lastDist;


        float targetScale;
        private void Awake()
        {
            // The CinemachineFreeLook must be on this same GameObject, and any inspector
            // assignment is replaced here.
            freelook = GetComponent<CinemachineFreeLook>();
            originalOrbits = new CinemachineFreeLook.Orbit[freelook.m_Orbits.Length];
            for (int i = 0; i < originalOrbits.Length; i++)
            {
                originalOrbits[i] = freelook.m_Orbits[i];
            }
            // The wheel target starts at the initial zoom, so nothing eases on the first frame.
            targetScale = currentScale;

        }

        // Update is called once per frame
        void Update()
        {
            if (UnityEngine.Input.touchCount == 2)
            {
                MobilePinchZoomCamera();

            }
            touchDist = 0;
            // Runs every frame, even after a pinch. The pinch has already synced targetScale, so
            // with no scroll the easing keeps the pinched zoom.
            MouseWheelZoomCamera();
 
        }

        public void MobilePinchZoomCamera()
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

            // Positive when the fingers move together. Example: a distance of 300 last frame and
            // 340 now gives -40, which raises currentScale by 0.04 and enlarges the orbits.
            float difference = prevMagnitude - currentMagnitude;
            

            if (freelook.m_Orbits != null)
            {
                currentScale = Mathf.Clamp01(currentScale - (difference *0.001f));
                targetScale = currentScale;
                float scale = Mathf.Lerp(minScale, maxScale, currentScale);
                for (int i = 0; i < freelook.m_Orbits.Length; i++)
                {
                    freelook.m_Orbits[i].m_Height = originalOrbits[i].m_Height * scale;
                    freelook.m_Orbits[i].m_Radius = originalOrbits[i].m_Radius * scale;

                }
            }
        }

        public void MouseWheelZoomCamera()
        {
            //get the mouse scroll and set the new value
            float scroll = Input.GetAxis("Mouse ScrollWheel") * Time.deltaTime * ZoomSpeed;

            //clamp and lerp the scale between min and max set triggers the transition of the camera between min and max values.
            if (freelook.m_Orbits != null)
            {
                // Clamp01 also bounds values given to SetZoom, so SetZoom(2) becomes a target of 1
                // on the next frame.
                targetScale = Mathf.Clamp01(targetScale + scroll);
                // Moves 1% of the remaining gap each frame. Example: easing from 0.5 toward 1.0
                // gives 0.505 after the first frame.
                currentScale= Mathf.Lerp(currentScale, targetScale, 0.01f);
                float scale = Mathf.Lerp(minScale, maxScale, currentScale);
                for (int i = 0; i < freelook.m_Orbits.Length; i++)
                {
                    freelook.m_Orbits[i].m_Height = originalOrbits[i].m_Height * scale;
                    freelook.m_Orbits[i].m_Radius = originalOrbits[i].m_Radius * scale;

                }
            }

        }

        /// <summary>
        /// Convenient method to set zoom from other scripts
        /// </summary>
        /// <param name="zoom"></param>
        public void SetZoom(float zoom)
        {
            targetScale = zoom;
        }
        /// <summary>
        /// Convenient method to set zoom from other script with inverted imput between 0  and 1
        /// </summary>
        /// <param name="zoom"></param>
        public void SetZoomInverted(float zoom)
        {
            // Example: an input of 0.2 becomes a target of 0.8.
            targetScale = 1f - zoom;
        }
    }
}
