/*
 * A plain data record tying an item to the inventory, position index and slot that hold it, with a
 * validity flag.
 */
using UnityEngine;

public class InventoryItemManifest
{
    public Inventory InventoryItemBelongs;
    public BasicItem Item;
    public int InventoryPositionIndex;
    public bool IsItemValid;
    public InventorySlot ItemContainer;
}
