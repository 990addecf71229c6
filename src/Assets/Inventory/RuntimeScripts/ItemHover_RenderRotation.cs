/*
 * A hover effect that spins the hovered item's 3D model and re-renders its GUI image on each
 * physics step. On exit, it restores the model's rotation from the item's stored UI rotation and
 * renders the image once more.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemHover_RenderRotation : ItemHoverEffect, IPointerEnterHandler, IPointerExitHandler
{
    public Vector3 rotationsSpeed = new Vector3(0, 0, 1);

    public override void Reset()
    {
        // There may be no content, for example on the drag slot after a drop, and then there is
        // nothing to restore.
        if (transform.GetComponentInChildren<SlotContent>() == null)
            return;

        var attachment = transform.GetComponentInChildren<SlotContent>().ItemAttachment;

        if (attachment)
        {
            var ITEMrot = transform.GetComponentInChildren<SlotContent>().ITEM.itemModelUI_rotation;
            attachment.transform.localRotation = Quaternion.Euler(ITEMrot);
        }
        
        var guia = GetComponentInChildren<ItemGuiAttachment>();
        
        if (guia && guia.itemcamera)
        {
            // The camera stays disabled so it does not render every frame, while Render draws one
            // frame on demand to show the restored rotation.
            guia.itemcamera.enabled = false;
            guia.itemcamera.Render();
        }


    }

    protected override void Behavior()
    {
        var attachment = transform.GetComponentInChildren<SlotContent>().ItemAttachment;

        if (attachment)
        {
            // Rotates by rotationsSpeed degrees about local axes on each fixed step. The default
            // of (0,0,1) at a 0.02-second step turns the model 50 degrees per second around z.
            attachment.transform.Rotate(rotationsSpeed, Space.Self);
            var guia = GetComponentInChildren<ItemGuiAttachment>();
            if(guia)
                guia.RenderItem();
        }
    }
    

}
