/*
 * Swaps objects to reflect a parent Button's state, showing or hiding four lists for the normal,
 * hover, pressed and disabled states. Pointer events pick the state, and Update watches the
 * button's interactable flag so that a change redraws the default state. Hover and press objects
 * appear only while the button is interactable, and disabled objects show exactly when it is not.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Essentials.UI.UIElements
{
    public class ButtonObjectSwap : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler
    {
        public List<GameObject> ActiveWhenNormal;
        public List<GameObject> ActiveOnHover;
        public List<GameObject> ActiveOnPress;
        public List<GameObject> ActiveWhenDisabled;

        public Button AssignedButton;
        bool currentInteractiveState;
        void Start()
        {
            // A Button must exist on this object or a parent, since interactable is read right
            // away.
            AssignedButton = GetComponentInParent<Button>();
            currentInteractiveState = AssignedButton.interactable;
            defaultState();
        }

        void OnEnable()
        {
            // OnEnable runs before Start on first activation and again on every re-enable, so the
            // lists are reset whenever the object comes back.
            AssignedButton = GetComponentInParent<Button>();
            currentInteractiveState = AssignedButton.interactable;
            defaultState();
        }

        void Update()
        {
            // Polls each frame for a change of interactable and then returns to the default state.
            if (
                AssignedButton &&
                AssignedButton.interactable != currentInteractiveState)
            {
                currentInteractiveState = AssignedButton.interactable;
                defaultState();
            }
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

            // Returns to hover only if the pointer is still over this object on release; otherwise
            // the lists stay as they are until another event.
            if (eventData.hovered.Contains(gameObject))
            {
                onhover();
            }
        }

        void defaultState()
        {
            SetObjectsActive(ActiveWhenDisabled, !AssignedButton.interactable);
            SetObjectsActive(ActiveWhenNormal, AssignedButton.interactable);
            SetObjectsActive(ActiveOnHover, false);
            SetObjectsActive(ActiveOnPress, false);

        }
        void onhover()
        {
            SetObjectsActive(ActiveWhenDisabled, !AssignedButton.interactable);
            SetObjectsActive(ActiveWhenNormal, AssignedButton.interactable);
            SetObjectsActive(ActiveOnHover, AssignedButton.interactable);
            SetObjectsActive(ActiveOnPress, false);
        }
        void onpress()
        {
            SetObjectsActive(ActiveWhenDisabled, !AssignedButton.interactable);
            SetObjectsActive(ActiveWhenNormal, AssignedButton.interactable);
            SetObjectsActive(ActiveOnHover, false);
            SetObjectsActive(ActiveOnPress, AssignedButton.interactable);
        }

        /// <summary>
        /// Every list must be assigned and hold no null entries, since each element is set without
        /// a check.
        /// </summary>
        void SetObjectsActive(List<GameObject> objects, bool state)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].SetActive(state);
            }
        }
    }
}
