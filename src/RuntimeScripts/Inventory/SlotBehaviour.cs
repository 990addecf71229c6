/*
 * A base for components that react to the slots beneath them. Start subscribes to the right-click,
 * double-click and item-changed events of every active child slot and passes each one to a virtual
 * method that a subclass overrides. OnDestroy detaches from the slots found at that time. Left
 * clicks are not passed on.
 */
using UnityEngine; 

public class SlotBehaviour : MonoBehaviour
{
    void Start()
    {
        // Without true, slots that are inactive at Start are not subscribed and never reach these
        // methods.
        InventorySlot[] slots = GetComponentsInChildren<InventorySlot>();
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i]._onRightClick += SlotBehaviour__onRightClick;
            slots[i]._onDoubleClick += SlotBehaviour__onDoubleClick;
            slots[i]._onItemChanged += SlotBehaviour__onItemChanged;
        }
    }

    private void SlotBehaviour__onItemChanged(InventorySlot caller)
    {
        OnItemChanged(caller);
    }

    private void SlotBehaviour__onDoubleClick(InventorySlot caller)
    {
        OnDoubleClick(caller);
    }

    private void SlotBehaviour__onRightClick(InventorySlot caller)
    {
        OnRightClick(caller);
    }

    protected virtual void OnItemChanged(InventorySlot caller)
    { 
    }

    protected virtual void OnRightClick(InventorySlot caller)
    { 
    }

    protected virtual void OnDoubleClick(InventorySlot caller)
    {
    }

    private void OnDestroy()
    {
        InventorySlot[] slots = GetComponentsInChildren<InventorySlot>();
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i]._onRightClick -= SlotBehaviour__onRightClick;
            slots[i]._onDoubleClick -= SlotBehaviour__onDoubleClick;
            slots[i]._onItemChanged -= SlotBehaviour__onItemChanged;
        }
    }
}
