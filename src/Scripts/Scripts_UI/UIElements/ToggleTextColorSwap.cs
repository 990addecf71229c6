/*
 * Colours a legacy or TextMeshPro label On, Off or Disabled from a Toggle's state, applying the
 * colour on each value change and on enable. With BehaveLikeButton set, the toggle silently snaps
 * back to off and the Off colour returns half a second later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace Essentials.UI.UIElements
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleTextColorSwap : MonoBehaviour
    {
        public Color ActiveWhenOff;
        public Color ActiveWhenOn;
        public Color ActiveWhenDisabled;
        public Text AffectedText;
        public TextMeshProUGUI AffectedTMPText;
        public bool BehaveLikeButton;

        private Toggle toggle;

        private Color TextColor
        {
            set
            {
                if (AffectedText)
                {
                    AffectedText.color = value;
                }

                if (AffectedTMPText)
                {
                    AffectedTMPText.color = value;
                }
            }
        }

        /// <summary>
        /// Awake runs before the first OnEnable, so toggle is cached before change reads it.
        /// </summary>
        private void Awake()
        {
            toggle = GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(change);
        }

        /// <summary>
        /// Applied again on enable because changes made while disabled, such as to interactable,
        /// raise no onValueChanged.
        /// </summary>
        private void OnEnable()
        {
            change(toggle.isOn);
        }

        private void change(bool state)
        {
            if(toggle.interactable)
            {
                if (state)
                {
                    TextColor = ActiveWhenOn;
                }
                else
                {
                    TextColor = ActiveWhenOff;
                }
            }
            else
            {
                TextColor = ActiveWhenDisabled;
            }

            if (BehaveLikeButton)
            {
                if (state)
                {
                    toggle.SetIsOnWithoutNotify(false);
                }
                // Invoke finds turnoff by name, so the string and the method name must stay in
                // step.
                Invoke("turnoff", 0.5f);
            }

        }

        private void turnoff()
        {
            if (toggle.interactable)
            {
                TextColor = ActiveWhenOff;
            }
            else
            {
                TextColor = ActiveWhenDisabled;
            }
        }
    }
}
