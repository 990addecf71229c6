/*
 * UIScreen whose optional MainMenu button, when assigned, sends the owning UIRoot back to the main
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Essentials.UI.Screens
{
    public class CloseAbleScreen : UIScreen
    {
        public Button MainMenu;

        protected virtual void Start()
        {
            if (MainMenu)
            {
                MainMenu.onClick.AddListener(BackToMain);
            }
        }

        public void BackToMain()
        {
            // Goes through UIRoot.EnableScreen, which ignores the request while a screen is still
            // fading in.
            Root.Screen = UIScreenType.MainMenu;
        }
    }
}
