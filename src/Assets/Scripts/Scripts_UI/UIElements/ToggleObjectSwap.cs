/*
 * Shows and hides groups of GameObjects to mirror a Toggle. Awake caches the Toggle, subscribes
 * change to onValueChanged and applies the current state. UpdateToggleState lets other code apply
 * it again, for example after interactable changes, which raises no event. When the toggle is
 * interactable, the On or the Off list is active. When it is not, only the Disabled list is
 * active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Essentials.UI.UIElements
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleObjectSwap : MonoBehaviour, IToggleEffect
    {
        public List<GameObject> ActiveWhenOff;
        public List<GameObject> ActiveWhenOn;
        public List<GameObject> ActiveWhenDisabled;
        public bool BehaveLikeButton;

        private Toggle toggle;

        public void UpdateToggleState()
        {
            change(toggle.isOn);
        }

        private void Awake()
        {
            toggle = GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(change);
            // Applied once at start, since onValueChanged fires only on later changes.
            change(toggle.isOn);
        }

        private void change(bool state)
        {
            if(toggle.interactable)
            {
                for (int i = 0; i < ActiveWhenDisabled.Count; i++)
                {
                    ActiveWhenDisabled[i].SetActive(false);
                }

                for (int i = 0; i < ActiveWhenOff.Count; i++)
                {
                    ActiveWhenOff[i].SetActive(!state);
                }

                for (int i = 0; i < ActiveWhenOn.Count; i++)
                {
                    ActiveWhenOn[i].SetActive(state);
                }

            }
            else
            {
                for (int i = 0; i < ActiveWhenDisabled.Count; i++)
                {
                    ActiveWhenDisabled[i].SetActive(true);
                }

                for (int i = 0; i < ActiveWhenOff.Count; i++)
                {
                    ActiveWhenOff[i].SetActive(false);
                }

                for (int i = 0; i < ActiveWhenOn.Count; i++)
                {
                    ActiveWhenOn[i].SetActive(false);
                }
            }

            // In button mode, a click runs change(true), which shows the On set and then resets
            // isOn to false without notify, so change does not run again. Half a second later
            // turnoff shows the Off set. Invoke finds turnoff by name, so renaming the method
            // requires changing this string.
            if (BehaveLikeButton)
            {
                if (state)
                {
                    toggle.SetIsOnWithoutNotify(false);
                }
                Invoke("turnoff", 0.5f);
            }

        }

        /// <summary>
        /// Gives the same result as change(false) without the button-mode step: the Off set when
        /// interactable, otherwise the Disabled set.
        /// </summary>
        private void turnoff()
        {
            if (toggle.interactable)
            {
                for (int i = 0; i < ActiveWhenDisabled.Count; i++)
                {
                    ActiveWhenDisabled[i].SetActive(false);
                }

                for (int i = 0; i < ActiveWhenOff.Count; i++)
                {
                    ActiveWhenOff[i].SetActive(true);
                }

                for (int i = 0; i < ActiveWhenOn.Count; i++)
                {
                    ActiveWhenOn[i].SetActive(false);
                }

            }
            else
            {
                for (int i = 0; i < ActiveWhenDisabled.Count; i++)
                {
                    ActiveWhenDisabled[i].SetActive(true);
                }

                for (int i = 0; i < ActiveWhenOff.Count; i++)
                {
                    ActiveWhenOff[i].SetActive(false);
                }

                for (int i = 0; i < ActiveWhenOn.Count; i++)
                {
                    ActiveWhenOn[i].SetActive(false);
                }
            }
        }
    }
}
