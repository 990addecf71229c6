/*
 * Records what one attachment call produced: the item name, the parent it hangs under, its first
 * mesh filter and renderer, and its root transform. Helpers destroy that root or move its whole
 * subtree to another layer.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemAttachmentInfo{
    public string ItemName;
    public Transform attachment_target;
    public MeshFilter filter;
    public MeshRenderer renderer;
    public Transform ItemAttachment;

    public ItemAttachmentInfo(string ItemName, Transform target, MeshFilter filter, MeshRenderer renderer, Transform ItemAttachment)
    {
        this.ItemName = ItemName;
        attachment_target = target;
        this.filter = filter;
        this.renderer = renderer;
        this.ItemAttachment = ItemAttachment;
    }

    public void DestroyAttachment()
    {
        if (ItemAttachment)
            GameObject.DestroyImmediate(ItemAttachment.gameObject);
    }

    public void ChangeLayer(int layer)
    {
        if (!ItemAttachment)
            return;
        ItemAttachment.gameObject.layer = layer;
        // The true argument also includes inactive descendants.
        foreach(Transform t in ItemAttachment.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
    }
}
