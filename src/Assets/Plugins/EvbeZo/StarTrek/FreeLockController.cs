using UnityEngine;
using Cinemachine;

namespace EvbeZo.StarTrek
{
    //https://forum.unity.com/threads/cinemachine-zoom-and-rotate-with-camera-and-holding-down-mouse-right-button.624699/
    public sealed class FreeLockController : MonoBehaviour
    {
        /// <summary>
        /// These are divisors, not multipliers: a 20-pixel touch delta with 10 gives an axis value
        /// of 2.
        /// </summary>
        public float TouchSensitivity_x = 10f, TouchSensitivity_y = 10f;

        // squared against the touch delta in pixels; smaller movements are ignored
        public float TouchDeadZone = 0.05f;
        public int MouseButton;

        float touchX;
        float touchY;

        float delay;

        private void Start()
        {
            // CinemachineCore.GetInputAxis is static, so every Cinemachine camera reads its axes
            // through this method, not only cameras on this object.
            CinemachineCore.GetInputAxis = this.GetAxisCustom;
        }

        float GetAxisCustom(string axisName)
        {
            // this is a tricky way to determine if that the user is performing a pinch gesture and stop the camera to process the input.

            if(Input.touchCount >= 2)
            {
                return 0;
            }

            // Mouse input wins while the chosen button is held. Otherwise control falls through to
            // the touch values set in Update.
            switch (axisName)
            {
                case "Mouse X":
                    if (Input.GetMouseButton(MouseButton))
                    {
                        return Input.GetAxis("Mouse X");
                    }
                    break;
                case "Mouse Y":
                    if (Input.GetMouseButton(MouseButton))
                    {
                        return Input.GetAxis("Mouse Y");
                    }
                    break;
            }

            // Touch deltas are sign-flipped relative to the mouse axes.
            switch (axisName)
            {
                case "Mouse X":
                    return touchX * -1f;
                case "Mouse Y":
                    return touchY * -1f;
            }
            // Any other axis name reads zero.
            return 0;
        }


        void Update()
        {
            //Set default value "empty value" to the axis you wanna overwrite.
            touchX = 0;
            touchY = 0;

            // simple logic to capture the movement of the mouse on a pc or the touch of the user on a phone and return the info to the camera
            if (Input.touchCount == 0)
            {
                // This skips the first frames of each touch. Delay resets to 3 with no touch, then
                // counts 2, 1, 0, so input is read from the third touched frame on.
                delay = 3f;
            }
            else
            {
                delay--;
                if(delay > 0)
                {
                    // The axes are already zeroed here, so skipped frames feed no movement.
                    return;
                }
            }

            if (Input.touchCount > 0)
            {
                // This compares squared lengths. With the default 0.05, the threshold is 0.0025.
                if (Input.touches[0].deltaPosition.sqrMagnitude > TouchDeadZone * TouchDeadZone)
                {
                    touchX = Input.touches[0].deltaPosition.x / TouchSensitivity_x;
                }
            }
            if (Input.touchCount > 0)
            {
                if (Input.touches[0].deltaPosition.sqrMagnitude > TouchDeadZone * TouchDeadZone)
                {
                    touchY = Input.touches[0].deltaPosition.y / TouchSensitivity_y;
                }
            }

        }
    }
}
