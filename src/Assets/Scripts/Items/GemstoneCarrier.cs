/*
 * Holds one gemstone slot that the mouse can fill or clear. Each frame Update hides the selection
 * marker. Then, while a Gemstone-type item is selected and the grid's mouse position is within one
 * unit of this object, it shows a preview on an empty slot or allows removal on a filled one. The
 * Item setter attaches the model and keeps the parent ShipController's info in step with it.
 */
using UnityEngine;

public class GemstoneCarrier : MonoBehaviour
{
	BasicItem item;
	Transform attachmentTarget;
	UniversalHexagonGrid Hexagrid;
	ItemAttachmentInfo attachment;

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
			if (attachmentTarget == null)
			{
				attachmentTarget = new GameObject("GEMSTONE").transform;
				attachmentTarget.SetParent(transform);
				attachmentTarget.localScale = new Vector3(1f, 1f, 1f);
				attachmentTarget.localPosition = new Vector3(0, 0f, 0);
				attachmentTarget.localRotation = Quaternion.identity;
			}
			item = value;
			// Clearing the slot to an invalid item withdraws the previous attachment from the ship
			// before it is replaced.
			if(!item.Validate && attachment!=null)
			{
				GetComponentInParent<ShipController>().RemoveShipInfo(attachment);
			}
			attachment = item.AttachModel(attachmentTarget);
			if(attachment.ItemAttachment)
				attachment.ItemAttachment.localRotation = Quaternion.Euler(0, ItemSelector.DirectionGemstone, 0);
			if(item.Validate)
				GetComponentInParent<ShipController>().AddShipInfo(attachment);
		}
	}
	// Use this for initialization
	void Start()
	{
		Hexagrid = GetComponentInParent<UniversalHexagonGrid>();
	}
	
	// Update is called once per frame
	void Update()
	{
        OnMouseExit();
		if (!Camera.main)
			return;
		if (ItemSelector._ITEM.itemType != ItemType.Gemstone)
			return;
		if (!Hexagrid)
			return;
		// An sqrMagnitude below 1 means the distance is under one unit.
		if ((Hexagrid.MousePosition - transform.position).sqrMagnitude < 1)
		{
			OnMouseOver();
		}
	}


	public GameObject selection;

	void OnMouseOver()
	{
		selection.SetActive(true);
		if (!Item.Validate)
		{
			// Runs every frame while hovering, replacing the previous preview. A selected item
			// that is not a Gemstone yields the empty Gemstone, whose null Preview just clears the
			// marker.
			var info = ItemSelector._ITEM.DownCast<Gemstone>().AttachPreviewModel(selection.transform);
			if (info.ItemAttachment)
				info.ItemAttachment.localRotation = Quaternion.Euler(0, ItemSelector.DirectionGemstone, 0); // as the placed gemstone
			if (Input.GetMouseButton(0))
			{
				Item = ItemSelector._ITEM;
			}
		}
		else
		{
			selection.SetActive(false);
			if (Input.GetMouseButton(1))
			{
				Item = BasicItem.NullObject;
			}
		}
	}

	void OnMouseExit()
	{
		selection.SetActive(false);
	}
}
