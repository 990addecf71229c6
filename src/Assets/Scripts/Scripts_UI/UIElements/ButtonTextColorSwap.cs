/*
 * Recolours a button's label to match the pointer state. Pointer events go to three helpers that
 * pick a colour from the button's interactable flag. The TextColor setter then writes that colour
 * to the legacy Text label, the TextMeshPro label, or both, whichever are assigned. The parent
 * Button is looked up again on Start and on OnEnable, replacing any inspector value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using TMPro;

namespace Essentials.UI.UIElements
{
    public class ButtonTextColorSwap : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler
    {
        public Color ActiveWhenNormal;
        public Color ActiveOnHover;
        public Color ActiveOnPress;
        public Color ActiveWhenDisabled;

        public Button AssignedButton;
        public Text AffectedText;
        public TextMeshProUGUI AffectedTMPText;

        /// <summary>
        /// Write-only; a label that is not assigned is skipped, so either label, or both, may be
        /// set.
        /// </summary>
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

        private void Start()
        {
            // A Button must be found on this object or a parent, because every colour helper reads
            // its interactable flag.
            AssignedButton = GetComponentInParent<Button>();
            defaultState();
        }

        private void OnEnable()
        {
            AssignedButton = GetComponentInParent<Button>();
            defaultState();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            onpress();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            onhover();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            defaultState();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // On release, the hover colour returns only while the pointer is still over this
            // object. If it has left, OnPointerExit has already restored the default colour.
            if (eventData.hovered.Contains(gameObject))
            {
                onhover();
            }
        }

        /// <summary>
        /// A non-interactable button always shows ActiveWhenDisabled, whichever pointer state asks.
        /// </summary>
        private void defaultState()
        {
            if(AssignedButton.interactable)
            {
                TextColor = ActiveWhenNormal;
            }
            else
            {
                TextColor = ActiveWhenDisabled;
            }

        }

        private void onhover()
        {
            if (AssignedButton.interactable)
            {
                TextColor = ActiveOnHover;
            }
            else
            {
                TextColor = ActiveWhenDisabled;
            }
        }

        private void onpress()
        {
            if (AssignedButton.interactable)
            {
                TextColor = ActiveOnPress;
            }
            else
            {
                TextColor = ActiveWhenDisabled;
            }
        }

        private void SetObjectsActive(List<GameObject> objects, bool state)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].SetActive(state);
            }
        }
    }
}
