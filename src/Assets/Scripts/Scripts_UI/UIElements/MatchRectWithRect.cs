/*
 * Keeps this RectTransform over a target RectTransform. It copies the target's world position and
 * its rect width and height every frame, and also in the editor whenever gizmos are drawn.
 */
using UnityEngine;

namespace Essentials.UI.UIElements
{
    [RequireComponent(typeof(RectTransform))]
    public class MatchRectWithRect : MonoBehaviour
    {
        public RectTransform TargetToMatch;

        private RectTransform rectTransform;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        private void OnDrawGizmos()
        {
            // Gizmo drawing runs in the editor without Awake having run, so the RectTransform is
            // fetched again before resizing.
            rectTransform = GetComponent<RectTransform>();
            Resize();
        }

        private void Update()
        {
            Resize();
        }

        private void Resize()
        {
            if (!TargetToMatch) { return; }

            float width = TargetToMatch.rect.width;
            float height = TargetToMatch.rect.height;

            if (!transform.position.Equals(TargetToMatch.position))
            {
                transform.position = TargetToMatch.position;
            }

            // The size is written only when a dimension differs, so an already matching rect
            // causes no writes.
            if (!rectTransform.rect.width.Equals(width) || !rectTransform.rect.height.Equals(height))
            {
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            }
        }
    }
}
