/*
 * A hover effect that sets the item's GUI attachment to the configured Scale while hovered and
 * back to unit scale on exit. With the default Scale of one, the hover has no visible effect.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemHover_Scale : ItemHoverEffect, IPointerEnterHandler, IPointerExitHandler
{
    public Vector3 Scale = new Vector3(1, 1, 1);

    public override void Reset()
    {
        var guiAttachment = GetComponentInChildren<ItemGuiAttachment>();
        if (guiAttachment)
        {
             guiAttachment.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    protected override void Behavior()
    {
        var guiAttachment = GetComponentInChildren<ItemGuiAttachment>();
        if (guiAttachment) 
        {   
            guiAttachment.transform.localScale = Scale;
        }
    }

 
}
