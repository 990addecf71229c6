/*
 * UIScreen that hides itself again: each time OnShow fires, which UIScreen raises only after the
 * fade-in completes, a coroutine waits Duration plus 0.1 seconds and then calls Hide to fade out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Essentials.UI.UIElements;

namespace Essentials.UI.Screens
{
    public class SplashScreen : UIScreen
    {
        public float Duration;

        protected override void Awake()
        {
            base.Awake();
            OnShow += SplashScreen_OnShow;
        }

        private void SplashScreen_OnShow()
        {
            StartCoroutine(ShowSplashscreen());
        }

        IEnumerator ShowSplashscreen()
        {
            yield return new WaitForSeconds(Duration);
            yield return new WaitForSeconds(0.1f);
            Hide();
        }
    }

}
