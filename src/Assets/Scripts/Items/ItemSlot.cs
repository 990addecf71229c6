/*
 * Item slot found by an identifier string. Assigning Item attaches the item's model under the slot
 * and, by default, copies the slot's layer onto it. In the editor, selecting the slot previews
 * InitialItem, and at Awake a valid InitialItem is assigned unless IgnoreInitialItem is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemSlot : MonoBehaviour, IOwnable
{
	public string Identifier;

	[SerializeField]
	public BasicItem InitialItem;

    public bool IgnoreInitialItem { get; internal set; }
	BasicItem item;

	[SerializeField]
	bool UpdateLayer = true;

	[SerializeField]
	Transform attachmentTarget;
	ItemAttachmentInfo attachment;

	void OnDrawGizmosSelected()
	{
		if (InitialItem == null)
			InitialItem = BasicItem.NullObject;
		if (Item != InitialItem && !Application.isPlaying) // the editor's preview, not a change made in play
			Item = InitialItem;
    }

    void Awake()
    {
        if (IgnoreInitialItem)
            return;
        if (InitialItem != null && InitialItem.Validate)
            Item = InitialItem;
    }

    

	/// <summary>
	/// Identifiers are matched exactly with string.Equals, so every slot under root, root included,
	/// must have a non-null Identifier. Inactive slots are not returned.
	/// </summary>
	public static List<ItemSlot> GetItemSlots(string identifier, GameObject root)
	{
		ItemSlot[] slots = root.GetComponentsInChildren<ItemSlot>();
		List<ItemSlot> possibleSlots = new List<ItemSlot>();
		for (int i = 0; i < slots.Length; i++)
		{
			if (slots[i].Identifier.Equals(identifier))
				possibleSlots.Add(slots[i]);
		}
		return possibleSlots;
	}

	public BasicItem Item
	{
		get
		{
            if (!item)
			    item = BasicItem.NullObject;
			return item;
		}
		set
		{
            // A serialized target is used as is. Otherwise an ITEMATTACHMENT child is created once
            // and reused afterwards.
            if (attachmentTarget == null)
            {
                attachmentTarget = new GameObject("ITEMATTACHMENT").transform;
                attachmentTarget.SetParent(transform);
                attachmentTarget.localScale = new Vector3(1f, 1f, 1f);
                attachmentTarget.localPosition = new Vector3(0, 0f, 0);
                attachmentTarget.localRotation = Quaternion.identity;
            }
            item = value;
            attachment = item.AttachModel(attachmentTarget);
            if(UpdateLayer)
                attachment.ChangeLayer(gameObject.layer);
		}
	}

    public GameobjectData Owner { get; set; } //The owner of this slot
}
