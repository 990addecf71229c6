/*
 * Keeps a cached list of item references that mirrors the InventorySlot components under
 * SlotCollection, in hierarchy order, and places, removes and reports items by slot position.
 * Initialize numbers the slots and fills the list, and most public calls run it lazily on first
 * use. Each change made here or by InventorySlot.OnDrop ends with HasChanged, which copies that
 * slot's current item back into the list. FindEmptySlot and GetItemManifests therefore read the
 * cached state, not the slots. When AddItem runs past the last slot, it raises OnInventoryFull
 * instead of storing the item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems; 

public class Inventory : MonoBehaviour, IInventory
{ 
    /// <summary>
    /// Entry i is the item in the slot whose Index is i, and it goes stale if a slot changes
    /// without HasChanged being called.
    /// </summary>
    public List<BasicItem> Items = new List<BasicItem>(); 
    public ToolTip Tooltip;

    public Transform SlotCollection;

    bool isInitialized;

    public event Action<BasicItem, int> OnInventoryFull;

    public event Action OnRemoveAllItems; 

    public void Initialize()
    {
        int index = 0;
 
        Items.Clear();

        // Passing true includes inactive slots, so hidden slots also get an index, and GetSlot
        // relies on this same order.
        foreach (var slot in SlotCollection.GetComponentsInChildren<InventorySlot>(true))
        {
            slot.Index = index;
            BasicItem item = slot.ITEM;
            Items.Add(item); 
            index++;
        }

        isInitialized = true;
    }

    public bool AddItem(BasicItem item, int position)
    {
        if (!isInitialized)
            Initialize();

        // FindEmptySlot returns -1 when every slot is taken, so passing its result in directly
        // sends a full inventory to OnInventoryFull. The method returns false even if a subscriber
        // stores the item somewhere else.
        if (position == -1 || position >= SlotCollection.childCount)
        {
            if(OnInventoryFull is not null)
                OnInventoryFull.Invoke(item, position);

            return false;
        }


        if (!item.Validate)
            return false;

        // A slot refuses an item while it holds a valid one, so this walks forward one position at
        // a time. For example, with four slots, starting at 2 with slots 2 and 3 occupied, the
        // call reaches 4 and raises OnInventoryFull.
        if (GetSlot(position).setItem(item))
        {
            HasChanged(position);
            return true;
        }
        else
        {
            return AddItem(item, position + 1);
        }
    }

    public bool RemoveItem(int position)
    {
        if (!isInitialized)
            Initialize();
        
        GetSlot(position).RemoveItem();
        HasChanged(position);
        return true;
    }

    public void RemoveAllItems()
    {
        for (int i = 0; i < SlotCollection.childCount; i++)
        {
            RemoveItem(i);
        }

        OnRemoveAllItems?.Invoke();
    }

    public int FindEmptySlot()
    {
        if (!isInitialized)
            Initialize();

        for (int i = 0; i < Items.Count; i++)
        {
            // This reads the cached list, so it sees slots as they were at the last Initialize or
            // HasChanged.
            if (!Items[i].Validate)
                return i;
        }

        return -1;
    }

    public void HasChanged(int Index)
    {
        Items[Index] = GetSlot(Index).ITEM;
        
    }


    public InventorySlot GetSlot(int Index)
    {
        return SlotCollection.GetComponentsInChildren<InventorySlot>(true)[Index].GetComponent<InventorySlot>();
    }


    public InventoryItemManifest[] GetItemManifests()
    {
        InventoryItemManifest[] results = new InventoryItemManifest[Items.Count];

        for(int i=0;i< Items.Count; i++)
        {
            InventoryItemManifest res = new InventoryItemManifest();

            res.InventoryItemBelongs = this;
            res.Item = Items[i];
            res.InventoryPositionIndex= i;
            res.ItemContainer= GetSlot(i);
            res.IsItemValid = Items[i].Validate;
            results[i] = res;
        }

        return results;
    }
}
