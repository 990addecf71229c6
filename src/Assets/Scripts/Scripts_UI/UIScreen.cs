/*
 * Fades a CanvasGroup in and out. Show activates the GameObject and installs a FadeIn iterator,
 * and Hide installs FadeOut. Update advances the current iterator one step per frame instead of
 * using StartCoroutine, so a new call replaces any running fade. The ishidden flag turns away
 * repeated Show or Hide calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Essentials.UI.Screens
{
    public class UIScreen : MonoBehaviour, IView
    {
        /// <summary>
        /// Seconds for a full fade: alpha moves by deltaTime/0.5 each frame, so 0 to 1 takes about
        /// half a second.
        /// </summary>
        private const float FADESPEED = 0.5f;

        private CanvasGroup canvasGroup;
        private IEnumerable coroutine;

        [HideInInspector]
        public UIRoot Root;

        public UIScreenType ScreenType;

        private IEnumerator routine;
        private bool ishidden = true;
        public event System.Action OnBeginShow;
        public event System.Action OnShow;
        public event System.Action OnHide;

        virtual protected void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            // Starts transparent so the first Show fades in from zero.
            canvasGroup.alpha = 0;
        }


        /// <summary>
        /// Hide during a fade-in is accepted, since Show already cleared ishidden, and it fades out
        /// from the current alpha. Show during a fade-out works the same way in reverse.
        /// </summary>
        virtual public void Hide()
        {
            if (ishidden) return;
            ishidden = true;
            routine = FadeOut();
        }

        virtual public void Show()
        {
            if (!ishidden) return;
            ishidden = false;
            gameObject.SetActive(true);
            routine = FadeIn();
        }

        void Update()
        {
            if (routine != null)
            {
                // A finished iterator stays assigned; calling MoveNext on it again just returns
                // false.
                routine.MoveNext();
            }
        }

        IEnumerator FadeIn()
        {
            // The iterator body starts on its first MoveNext, so OnBeginShow fires in the next
            // Update, not inside Show.
            OnBeginShow?.Invoke();

            while (canvasGroup.alpha < 1)
            {
                canvasGroup.alpha += (Time.deltaTime / FADESPEED);
                yield return null;
            }
            OnShow?.Invoke();
            ishidden = false;
        }

        private IEnumerator FadeOut()
        {
            if (!gameObject.activeSelf)
            {
                yield break;
            }

            while (canvasGroup.alpha > 0)
            {
                canvasGroup.alpha -= (Time.deltaTime / FADESPEED);
                yield return null;
            }
            // Deactivating after OnHide stops Update on this object, so nothing advances until
            // Show activates it again.
            OnHide?.Invoke();
            gameObject.SetActive(false);
            ishidden = true;
        }
    }
}
