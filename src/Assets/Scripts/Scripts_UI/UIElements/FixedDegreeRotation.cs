/*
 * Rotates in discrete steps. When the countdown reaches zero, it sets eulerAngles to Axis times
 * CurrentDegree and then adds DegreeIncrement. With FrameSkip 5, the first FixedUpdate applies a
 * step, then every fifth FixedUpdate after it.
 */
using UnityEngine;

namespace Essentials.UI.UIElements
{
    public class FixedDegreeRotation : MonoBehaviour
    {
        public float CurrentDegree;
        public float DegreeIncrement;
        public Vector3 Axis;
        public int FrameSkip = 5;

        private int currentFrame;

        public void FixedUpdate()
        {
            if (currentFrame <= 0)
            {
                transform.eulerAngles = Axis * CurrentDegree;
                CurrentDegree += DegreeIncrement;

                currentFrame = FrameSkip;
            }

            currentFrame--;

        }
    }
}
