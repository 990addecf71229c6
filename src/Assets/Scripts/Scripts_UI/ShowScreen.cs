/*
 * Ties a UIScreen's visibility to this component's enable state, each direction gated by its own
 * flag. UIScreen ignores Show on a shown screen and Hide on a hidden one.
 */
using UnityEngine;

namespace Essentials.UI.Screens
{
    public class ShowScreen : MonoBehaviour
    {
        public UIScreen ScreenToShow;

        public bool HideOnDisable;
        public bool ShowOnEnable;
        private void OnEnable()
        {
            if (ShowOnEnable)
            {
                ScreenToShow.Show();
            }
        }

        private void OnDisable()
        {
            if (HideOnDisable)
            {
                ScreenToShow.Hide();
            }
        }
    }
}
