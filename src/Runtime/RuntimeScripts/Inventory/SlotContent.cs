/*
 * Holds one slot's item and moves it by drag and drop. Beginning a drag reparents this object to
 * the root's drag slot, records it in the static ItemBeingDragged, and empties the origin slot,
 * which then builds a new empty container. InventorySlot.OnDrop on a target takes the item out of
 * this container. OnEndDrag returns anything still held to the origin before destroying this
 * object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SlotContent : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static SlotContent ItemBeingDragged;
    public BasicItem item;

    public BasicItem ITEM
    {
        get
        {
            // The null object takes the place of a missing item, so callers can test Validate
            // instead of checking for null.
            if (item == null)
                item = BasicItem.NullObject;

            return item;
        }
        set
        {
            item = value;
            // Every assignment, removal included, attaches the item's model under this transform.
            item.AttachModelOnGui(this.transform);
        }
    }
     

    public Vector3 startposition;

    public InventorySlot startinventoryslot;
    [HideInInspector]
    public GameObject ItemAttachment;

    public void OnBeginDrag(PointerEventData eventData)
    {

        // Nothing here resets ItemBeingDragged. It tests false again once this object is destroyed
        // in OnEndDrag, because destroyed Unity objects compare equal to null, and until then a
        // second drag cannot start.
        if (ItemBeingDragged)
            return;

        if (eventData.button == PointerEventData.InputButton.Right)
            return;

        startinventoryslot = GetComponentInParent<InventorySlot>();
        if (startinventoryslot.NoDragging)
            return;

        startposition = transform.position;

        // An empty container is not dragged, but OnEndDrag still destroys it, and the slot's
        // ItemContainer builds a new one on next access.
        if (!ITEM.Validate)
            return;

        ItemBeingDragged = this;

        transform.SetParent(GetComponentInParent<InventoryRoot>().ItemDragSlot);
        transform.SetAsLastSibling();

        // With raycast blocking off, the pointer reaches the slot underneath, so that slot
        // receives OnDrop.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        // The fitter would hold the object to its parent's shape, so it is turned off to let the
        // object follow the pointer.
        GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.None;

        // This object has already been moved out, so the slot creates and clears a new container,
        // and the origin stays empty until the drop or the end of the drag.
        startinventoryslot.RemoveItem();

        if (startinventoryslot.PickUpsound)
            startinventoryslot.PickUpsound.Play();
    }
     
    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
            return;

        if (startinventoryslot.NoDragging)
            return;

        if (!ITEM.Validate)
            return;

        transform.position = eventData.position; 
    }

    public void OnEndDrag(PointerEventData eventData)
    {

        if (eventData.button == PointerEventData.InputButton.Right)
            return;

        if (startinventoryslot.NoDragging)
            return;

        // A valid item here means no drop took it, for example because it was released outside any
        // slot or a rule in OnDrop refused it.
        if (ITEM.Validate)
            startinventoryslot.setItem(ITEM);

        Destroy(this.gameObject);
    }

    public bool setItem(BasicItem item)
    {
        // Refusing an occupied container is what lets Inventory.AddItem move on to the next slot,
        // and it fixes the order of steps in OnDrop.
        if (ITEM.Validate)
        {
            return false;
        }

        ITEM = item;

        return true;
    }

    public void removeItem()
    {
        ITEM = BasicItem.NullObject;
    }


}
