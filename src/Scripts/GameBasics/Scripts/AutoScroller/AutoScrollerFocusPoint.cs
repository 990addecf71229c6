using UnityEngine;

namespace PritaRel.Basics
{
    /// <summary>
    /// Makes the AutoScroller move to this object's horizontal position while focused
    /// </summary>
    public class AutoScrollerFocusPoint : MonoBehaviour
    {
        /// <summary>
        /// Only x is targeted, and it is captured at the call. Later movement of this object is not
        /// followed.
        /// </summary>
        public void Focus()
        {
            GamePlayStatics.AutoScrollSystem.MoveToTarget = true;
            GamePlayStatics.AutoScrollSystem.TargetPositionX = transform.position.x;
        }

        public void UnFocus()
        {
            // Leaves TargetPositionX in place. Scrolling resumes from the current position.
            GamePlayStatics.AutoScrollSystem.MoveToTarget = false;
        }
    }
}
