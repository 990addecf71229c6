/*
 * Owns every UIScreen below it and switches between them. Awake finds the screens, including
 * inactive ones, gives each its Root, subscribes to its OnShow and deactivates it. EnableScreen
 * shows the requested type and hides the rest. IsTransitioning then blocks further switches until
 * the newly shown screen finishes fading in and raises OnShow.
 */
using UnityEngine;

using Essentials.UI.UIElements;

namespace Essentials.UI.Screens
{
    public class UIRoot : MonoBehaviour
    {
        public UIScreen[] Screens;

        public AlphaFade Background;

        private UIScreenType screen = UIScreenType.None;
        private bool IsTransitioning;

        void Awake()
        {
            // Passing true includes inactive children, so screens disabled in the scene are still
            // registered.
            Screens = GetComponentsInChildren<UIScreen>(true);

            for (int i = 0; i < Screens.Length; i++)
            {
                Screens[i].Root = this;
                Screens[i].OnShow += UIRoot_OnShow;
                Screens[i].gameObject.SetActive(false);
            }
        }

        private void UIRoot_OnShow()
        {
            IsTransitioning = false;
        }

        public UIScreenType Screen
        {
            get
            {
                return screen;
            }
            // The setter does not write the field; EnableScreen records it, and only when no
            // transition is running, so a blocked set leaves Screen unchanged.
            set
            {
                EnableScreen(value);
            }
        }

        public void DisableAllScreens()
        {
            for(int i = 0; i < Screens.Length; i++)
            {
                Screens[i].Hide();
            }
            IsTransitioning = false; // a screen hidden while it fades in sends no OnShow
        }

        public void SetBackground(bool enabled)
        {
            if(enabled)
            {
                Background.Show();
            }
            else
            {
                Background.Hide();
            }
        }

        public void EnableScreen(UIScreenType screentype)
        {
            if (IsTransitioning) return;

            for(int i = 0; i < Screens.Length; i++)
            {
                if(Screens[i].ScreenType == screentype)
                {
                    if (!Screens[i].gameObject.activeSelf)
                        IsTransitioning = true; // until its OnShow: a shown screen, or none, sends none
                    Screens[i].Show();
                }
                else
                {
                    Screens[i].Hide();
                }
            }

            // Recorded even if no screen has this type. Example: with no Clear screen, setting
            // Clear hides every screen and Screen then reports Clear.
            screen = screentype;

        }
    }
}
