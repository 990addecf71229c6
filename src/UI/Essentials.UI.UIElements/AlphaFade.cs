/*
 * Fades a UI object in and out through its CanvasGroup alpha, switching the object on and off
 * around the fades. Show activates it and ramps alpha to 1; Hide ramps alpha to 0 and then
 * deactivates it. The instant variants set alpha directly. Stopping all coroutines before each
 * fade keeps an earlier fade from fighting the new one, and ReplaceText rewrites child labels from
 * their first-seen contents.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Essentials.UI.UIElements
{
    [RequireComponent(typeof(CanvasGroup))]
    public class AlphaFade : MonoBehaviour
    {
        public bool StartDisabled = false;
        public float FADESPEED = 0.75f;
        /// <summary>
        /// True until the first Show. Awake's start-disabled step runs only while it holds, so a
        /// Show that first activates the object is not undone by Awake.
        /// </summary>
        bool isnew = true;
        CanvasGroup canvasGroup;
        IEnumerable coroutine;
        private readonly Dictionary<TextMeshProUGUI, string> _originalTexts = new Dictionary<TextMeshProUGUI, string>();

        void Awake()
        {
            if (StartDisabled && isnew)
            {
                SetAlpha(0);
                this.gameObject.SetActive(false);
            }
        }

        CanvasGroup CanvasGroup
        {
            get
            {
                if (!canvasGroup)
                {
                    canvasGroup = this.GetComponent<CanvasGroup>();
                }
                return canvasGroup;
            }
        }


        public virtual void Hide()
        {
            // A coroutine cannot start on an inactive object, so an inactive one just gets alpha
            // 0.
            if (gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                StartCoroutine(FadeOut());
            }
            else
            {
                SetAlpha(0);
            }

        }
        public void HideInstant()
        {
            SetAlpha(0);
        }

        public virtual void Show()
        {
            // The first show starts from transparent so that the fade is visible.
            if (isnew) { SetAlpha(0); }
            isnew = false;
            this.gameObject.SetActive(true);

            StopAllCoroutines();
            // Still inactive here only when a parent is inactive; alpha then jumps straight to 1.
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(FadeIn());
            }
            else
            {
                SetAlpha(1);
            }

        }
        public void ShowInstant()
        {
            if (isnew) { SetAlpha(0); }
            isnew = false;
            this.gameObject.SetActive(true);
            this.StopAllCoroutines();
            SetAlpha(1);
        }

        public void Toggle()
        {
            // activeSelf decides, not activeInHierarchy, so an object switched on under an
            // inactive parent counts as shown.
            if (gameObject.activeSelf)
                Hide();
            else
                Show();
        }

        public void SetAlpha(float alpha)
        {
            CanvasGroup.alpha = alpha;
        }
        IEnumerator FadeIn()
        {
            while (CanvasGroup.alpha < 1)
            {
                // Alpha rises by deltaTime / FADESPEED each frame, so a full fade takes FADESPEED
                // seconds, 0.75 by default.
                CanvasGroup.alpha += Time.deltaTime / FADESPEED;
                yield return null;
            }
        }


        IEnumerator FadeOut()
        {
            while (CanvasGroup.alpha > 0)
            {
                CanvasGroup.alpha -= Time.deltaTime / FADESPEED;
                yield return null;
            }
            // Deactivation waits until the fade-out has finished.
            gameObject.SetActive(false);
        }


        public void ReplaceText(string oldText, string newText)
        {
            // Includes inactive children.
            var texts = GetComponentsInChildren<TextMeshProUGUI>(true);
            foreach (var text in texts)
            {
                // The first-seen text is cached per label, so each replacement starts from the
                // original: ReplaceText("{n}", "3") then ReplaceText("{n}", "4") turns "Level {n}"
                // into "Level 4".
                if (!_originalTexts.ContainsKey(text))
                    _originalTexts[text] = text.text;

                var originalText = _originalTexts[text];
                // Labels whose original text is empty are left as they are.
                if (!string.IsNullOrEmpty(originalText))
                {
                    text.text = originalText.Replace(oldText, newText);
                }
            }
        }
    }
}
