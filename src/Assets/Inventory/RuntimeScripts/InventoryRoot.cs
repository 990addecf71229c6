/*
 * Sets up every inventory under this object when the scene starts. Each Inventory is initialized
 * before any IInventoryBehavior, so behaviours such as paging see slot lists that are already
 * built. Hover effects on the drag slot then learn their role, and item renders are refreshed
 * once, 0.3 seconds later.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryRoot : MonoBehaviour
{
    public List<Inventory> Inventories;
    public Transform ItemDragSlot;

    // Start is called before the first frame update
    void Start()
    {
        Inventories = new List<Inventory>();
        // Passing true includes inactive inventories, such as pages that are not on show.
        Inventories.AddRange(GetComponentsInChildren<Inventory>(true));

        for(int i=0;i< Inventories.Count; i++)
        {
            Inventories[i].Initialize();
        } 

        var behaviours = GetComponentsInChildren<IInventoryBehavior>(true);

        foreach (var behaviour in behaviours)
        {
            behaviour.Initialize();
        }

        var hoverEffects = ItemDragSlot.GetComponents<ItemHoverEffect>();

        foreach (var hoverEffect in hoverEffects)
        {
            hoverEffect.AsDragSlot();
        }

        Invoke(nameof(UpdateItems), 0.3f);
    }

    public void UpdateItems()
    {
        // Without true, only active attachments are re-rendered.
        var itemAttachments = GetComponentsInChildren<ItemGuiAttachment>();

        foreach (var item in itemAttachments)
        {
            item.RenderItem();
        }
    }

}
