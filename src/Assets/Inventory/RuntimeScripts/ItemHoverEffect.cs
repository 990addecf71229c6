/*
 * A base class for effects that run every physics step while the pointer is over the object.
 * Subclasses override Behavior for the effect and Reset to undo it on exit. On the drag slot, the
 * pointer is ignored: the effect runs while the slot holds a SlotContent, which is while an item
 * is being dragged.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemHoverEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public bool state;

    public bool isDragSlot;

    public void OnPointerEnter(PointerEventData eventData)
    {
        state = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        state = false;
        Reset();
    }

    private void FixedUpdate()
    {
        var slotContent = transform.GetComponentInChildren<SlotContent>();
         
        if (isDragSlot)
        {
            // On the drag slot, this overwrites whatever the pointer events set, on every step.
            if (slotContent)
            {
                state = true;
            }
            else
            {
                state = false;
            }
        }

        if (!state)
            return;

        Behavior();
    }

    protected virtual void Behavior()
    {

    }

    public virtual void Reset()
    {

    }

    private void OnDisable()
    {
        // Treats disabling as a pointer exit, so the effect is undone when the object is hidden in
        // the middle of a hover.
        OnPointerExit(null);
    }


    public void AsDragSlot()
    {
        // Called from InventoryRoot.Start, and it needs an InventoryRoot above this object.
        isDragSlot = GetComponentInParent<InventoryRoot>().ItemDragSlot == transform;
    }

}
