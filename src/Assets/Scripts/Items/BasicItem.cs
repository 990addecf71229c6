/*
 * Defines an item asset and how it appears in the scene and in inventory UI. The AttachModel and
 * AttachPreviewModel methods clear earlier objects marked with ItemAttachment under a target. They
 * then instantiate the item's model, a sprite of its icon, or nothing, and return an
 * ItemAttachmentInfo describing the result. AttachModelOnGui builds a UI slot image and renders
 * the model to a texture through its own camera when there is a model. A cached empty instance per
 * type acts as the null item: it has no model or icon, so Validate is false for it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BasicItem : ScriptableObject
{
	public string itemName;
	public string itemDesc;
	public string[] itemEff;

	public string MItemName;
	public string MItemDesc;
	public string MItemEff;

	[Space(10)]
	[Space(10)]
	public ItemType itemType;
	public Sprite itemIcon;
	public GameObject itemModel;
	public Vector3 itemModel_rotation = new Vector3(0,3,3);
	public GameObject Preview;
	public Vector3 itemModelUI_rotation = new Vector3(0, 3, 3);
	public float UICamDistance = -1;
	[HideInInspector]
	public int ID;
	/// <summary>
	/// Holds one empty instance per requested type, created on first use and kept for the process
	/// lifetime.
	/// </summary>
	static Dictionary<System.Type, BasicItem> NULLObjectDictionary;

	public ItemAttachmentInfo AttachModel(Transform target)
	{

		// Earlier attachments are found by their ItemAttachment marker, including one on the
		// target itself. In play mode Destroy only takes effect later in the frame, so those
		// objects can still exist while the new model is added.
		var previous = target.GetComponentsInChildren<ItemAttachment>();
		for (var i = previous.Length - 1; i >= 0; i--)
		{
			if (Application.isPlaying)
				Destroy(previous[i].gameObject);
			else
				DestroyImmediate(previous[i].gameObject);
		}
		// A model is only instantiated under a target that is active in the hierarchy. An inactive
		// target falls through to the icon or empty branch.
		if (itemModel && target.gameObject.activeInHierarchy)
		{
			var model = (GameObject)Instantiate(itemModel, target.position, itemModel.transform.rotation);
			// The marker lets the next attach call find and remove this object.
			model.AddComponent<ItemAttachment>();
			// Parenting with false keeps the local values. Scale, rotation and position are then
			// reset so the model sits exactly on the target.
			model.transform.SetParent(target, false);
			model.transform.localScale = new Vector3(1f, 1f, 1f);
			model.transform.localRotation = Quaternion.Euler(0, 0, 0);
			model.transform.localPosition = Vector3.zero;
			// Every IItemAttachmentObject in the model, the root included, is told which item it
			// belongs to.
			foreach (IItemAttachmentObject go in model.GetComponentsInChildren<IItemAttachmentObject>())
			{
				go.Attached(this);
			}
			// Filter and renderer are the first ones found in the model. A model without them
			// yields null fields.
			return new ItemAttachmentInfo(itemName, target, model.GetComponentInChildren<MeshFilter>(), model.GetComponentInChildren<MeshRenderer>(), model.transform);
		}
		else if (itemIcon)
		{
			var newGo = new GameObject("ItemAttachment");
			newGo.AddComponent<ItemAttachment>();
			newGo.transform.SetParent(target, false);
			newGo.transform.localScale = new Vector3(1f, 1f, 1f);
			newGo.transform.localRotation = Quaternion.Euler(0, 0, 0);
			newGo.transform.localPosition = Vector3.zero;
			newGo.AddComponent<SpriteRenderer>().sprite = itemIcon;
			// The sprite branch has no mesh, so filter and renderer are null.
			return new ItemAttachmentInfo(itemName, target, null, null, newGo.transform);
		}
		else
			return new ItemAttachmentInfo(itemName, target, null, null, null);
	}


	/// <summary>
	/// Works like the single-argument overload, but with a caller-given local transform. Earlier
	/// attachments are removed immediately, and only when destroyprevious is true.
	/// </summary>
	public ItemAttachmentInfo AttachModel(Transform target, Vector3 position, Quaternion rotation, Vector3 scale, bool destroyprevious)
	{

		if (destroyprevious)
			foreach (ItemAttachment att in target.GetComponentsInChildren<ItemAttachment>())
				DestroyImmediate(att.gameObject);

		if (itemModel && target.gameObject.activeInHierarchy)
		{
			var model = (GameObject)Instantiate(itemModel, target.position, itemModel.transform.rotation);
			model.AddComponent<ItemAttachment>();
			model.transform.SetParent(target, false);
			model.transform.localScale = scale;
			model.transform.localRotation = rotation;
			model.transform.localPosition = position;
			foreach (IItemAttachmentObject go in model.GetComponentsInChildren<IItemAttachmentObject>())
			{
				go.Attached(this);
			}
			return new ItemAttachmentInfo(itemName, target, model.GetComponentInChildren<MeshFilter>(), model.GetComponentInChildren<MeshRenderer>(), model.transform);
		}
		else
			if (itemIcon)
		{
			var newGo = new GameObject("ItemAttachment");
			newGo.AddComponent<ItemAttachment>();
			newGo.transform.SetParent(target, false);
			newGo.transform.localScale = scale;
			newGo.transform.localRotation = rotation;
			newGo.transform.localPosition = position;
			newGo.AddComponent<SpriteRenderer>().sprite = itemIcon;
			return new ItemAttachmentInfo(itemName, target, null, null, newGo.transform);
		}
		else
			return new ItemAttachmentInfo(itemName, target, null, null, null);
	}


	/// <summary>
	/// Uses the Preview prefab instead of itemModel and always clears earlier attachments
	/// immediately. It has no icon fallback and does not notify IItemAttachmentObject components.
	/// </summary>
	public ItemAttachmentInfo AttachPreviewModel(Transform target)
	{
		foreach (ItemAttachment att in target.GetComponentsInChildren<ItemAttachment>())
			DestroyImmediate(att.gameObject);

		if (Preview && target.gameObject.activeInHierarchy)
		{
			var model = (GameObject)Instantiate(Preview, target.position, Preview.transform.rotation);
			model.AddComponent<ItemAttachment>();
			model.transform.SetParent(target, false);
			model.transform.localScale = new Vector3(1f, 1f, 1f);
			model.transform.localRotation = Quaternion.Euler(0, 0, 0);
			model.transform.localPosition = Vector3.zero;
			return new ItemAttachmentInfo(itemName, target, model.GetComponentInChildren<MeshFilter>(), model.GetComponentInChildren<MeshRenderer>(), model.transform);
		}
		else
			return new ItemAttachmentInfo(itemName, target, null, null, null);
	}


	/// <summary>
	/// Preview variant with a caller-given local transform, where clearing earlier attachments is
	/// optional.
	/// </summary>
	public ItemAttachmentInfo AttachPreviewModel(Transform target, Vector3 localPosition, Quaternion localRotation, Vector3 localScale, bool destroyprevious)
	{

		if (destroyprevious)
			foreach (ItemAttachment att in target.GetComponentsInChildren<ItemAttachment>())
				DestroyImmediate(att.gameObject);

		if (Preview && target.gameObject.activeInHierarchy)
		{
			var model = (GameObject)Instantiate(Preview, target.position, Preview.transform.rotation);
			model.AddComponent<ItemAttachment>();
			model.transform.SetParent(target, false);
			model.transform.localScale = localScale;
			model.transform.localRotation = localRotation;
			model.transform.localPosition = localPosition;
			return new ItemAttachmentInfo(itemName, target, model.GetComponentInChildren<MeshFilter>(), model.GetComponentInChildren<MeshRenderer>(), model.transform);
		}
		else
			return new ItemAttachmentInfo(itemName, target, null, null, null);
	}

	/// <summary>
	/// Unlike AttachModel, this clears every child of the target, not just marked ones, and Destroy
	/// is deferred, so old children linger until the frame ends. It returns false when the item has
	/// neither a model nor an icon, and an empty Holder is still left behind.
	/// </summary>
	public bool AttachModelOnGui(Transform target)
	{
		//Destroy every previous attachment on target
		for (var i = target.childCount - 1; i >= 0; i--)
			Destroy(target.GetChild(i).gameObject);
		if (target.GetComponent<Image>())
		{
			target.GetComponent<Image>().sprite = null;
		}
		GameObject Holder = new GameObject("Holder");
		Holder.transform.SetParent(target.transform);
		Holder.transform.localPosition = new Vector3();
		// FitInParent sizes the holder to fit inside the slot at the fitter's aspect ratio.
		Holder.AddComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.FitInParent;
		Holder.transform.localScale = Vector3.one;
		Holder.transform.localRotation = Quaternion.identity;
		ItemGuiAttachment iga = Holder.AddComponent<ItemGuiAttachment>();
		if (itemModel)
		{
			// The texture is 64×64 pixels with a 16-bit depth buffer. ItemGuiAttachment releases
			// it when the holder is destroyed.
			RenderTexture texture = new RenderTexture(64, 64, 16);
			Camera itemCamera = new GameObject("ItemCamera").AddComponent<Camera>();
			itemCamera.targetTexture = texture;
			itemCamera.transform.SetParent(Holder.transform);
			// The camera sits UICamDistance along the holder's local Y and looks along +Y toward
			// the model at the origin. With the default of -1 it is one unit below the model,
			// looking up at it.
			itemCamera.transform.localPosition = new Vector3(0, UICamDistance, 0);
			itemCamera.nearClipPlane = 0.01f;
			itemCamera.farClipPlane = 20;
			itemCamera.clearFlags = CameraClearFlags.SolidColor;
			// A transparent clear colour lets only the model's pixels show in the slot.
			itemCamera.backgroundColor = new Color(0, 0, 0, 0);
			itemCamera.transform.localRotation = Quaternion.LookRotation(new Vector3(0, 1, 0));
			// While disabled, the camera renders only when Render is called explicitly, here and
			// in ItemGuiAttachment.
			itemCamera.enabled = false;
			iga.itemcamera = itemCamera;
			var model = (GameObject)Instantiate(itemModel, target.position, itemModel.transform.rotation);
			model.AddComponent<RectTransform>();
			model.transform.SetParent(Holder.transform);
			model.transform.localScale = new Vector3(1f, 1f, 1f);
			model.transform.localPosition = new Vector3();
			model.transform.localRotation = Quaternion.identity;
			// itemModelUI_rotation is in Euler degrees, so the default (0,3,3) tilts the model
			// three degrees about Y and Z.
			model.transform.localRotation = Quaternion.Euler(itemModelUI_rotation);
			foreach (IItemAttachmentObject go in model.GetComponentsInChildren<IItemAttachmentObject>())
			{
				go.Attached(this);
			}
			// The target must carry SlotContent and sit under an InventoryRoot, or these lookups
			// throw.
			target.GetComponent<SlotContent>().ItemAttachment = model;
			// The layer is set before the single Render call, so the holder's whole subtree,
			// camera and model included, already shares the inventory's layer.
			SetLayerRecursively(Holder.gameObject, target.GetComponentInParent<InventoryRoot>().gameObject.layer);
			itemCamera.Render();
			RawImage im = Holder.AddComponent<RawImage>();
			im.texture = texture;
			iga.itemtexture = im;
			return true;
		}
		else if (itemIcon)
		{
			// The icon branch needs no camera: the sprite goes straight onto a UI Image.
			Holder.AddComponent<Image>().sprite = itemIcon;
			SetLayerRecursively(Holder.gameObject, target.GetComponentInParent<InventoryRoot>().gameObject.layer);
			return true;
		}
		else
			return false;
	}

	/// <summary>
	/// Writes the name, the description and one ItemEffect_N key per effect, so two effects give
	/// ItemEffect_0 and ItemEffect_1. Existing keys are overwritten, but higher-numbered effect
	/// keys left by earlier calls stay untouched. Subclasses add more entries through
	/// AdditionalInformation.
	/// </summary>
	public void CreateTooltipInformation(Dictionary<string, string> tooltipInformation)
	{
		BasicItem item = this;
		tooltipInformation["ItemName"] = item.itemName;
		tooltipInformation["ItemDescription"] = item.itemDesc;
		if (item.itemEff != null && item.itemEff.Length > 0)
		{
			for (int iEff = 0; iEff < item.itemEff.Length; iEff++)
			{
				tooltipInformation["ItemEffect_" + iEff] = item.itemEff[iEff];
			}
		}
		AdditionalInformation(tooltipInformation);
	}


	public virtual void AdditionalInformation(Dictionary<string, string> tooltipInformation)
	{

	}

    /// <summary>
    /// True when the item has an icon or a model. The empty null object has neither, so this is how
    /// callers tell a real item from an empty one.
    /// </summary>
    public virtual bool Validate
    {
        get
        {
            if (itemIcon)
                return true;
            else
                if (itemModel)
                return true;
            else
                return false;
        }
    }

	public static BasicItem NullObject
	{
		get
		{
			return NULLOBJECT<BasicItem>();
		}
	}


	/// <summary>
	/// Items match on itemType and ID alone, and both arguments must be non-null.
	/// </summary>
	public static bool Compare(BasicItem item1, BasicItem item2)
	{
		if (item1.itemType == item2.itemType && item1.ID == item2.ID)
			return true;
        
		return false;
	}


	/// <summary>
	/// Returns this item as T, or the shared empty T when this item is not a T.
	/// </summary>
	public T DownCast<T>() where T : BasicItem
	{
		if (this == null)
		{
            NULLOBJECT<T>();
		}
		T item = this as T;
		if (item != null)
		{
			return item;
		}
		else
		{
			return NULLOBJECT<T>();
		}
	}

	/// <summary>
	/// Each type gets its own instance, so NULLOBJECT&lt;Gemstone&gt;() and
	/// NULLOBJECT&lt;BasicItem&gt;() differ. Repeated calls for one type return the same object, so
	/// reference comparisons against it hold.
	/// </summary>
	public static T NULLOBJECT<T>() where T : BasicItem
	{
		if (NULLObjectDictionary == null)
			NULLObjectDictionary = new Dictionary<System.Type, BasicItem>();
		if (!NULLObjectDictionary.ContainsKey(typeof(T)))
			NULLObjectDictionary.Add(typeof(T), ScriptableObject.CreateInstance<T>());
		return (T)NULLObjectDictionary[typeof(T)];
	}

	/// <summary>
	/// Builds a new list of exactly count items and leaves the input unchanged. Shrinking keeps the
	/// first count entries (5 to 2 keeps items 0 and 1). Growing copies every entry and pads with
	/// the shared empty T (2 to 4 adds two). A negative count throws when the array is created.
	/// </summary>
	public static List<T> ResizeItemlist<T>(List<T> list, int count) where T : BasicItem
	{
		List<T> newList = new List<T>();
		T[] newItems = new T[count];
		if (count <= list.Count)
		{
			for (int i = 0; i < count; i++)
			{
				newItems[i] = list[i];
			}
		}
		else
		{
			for (int i = 0; i < count; i++)
			{
				newItems[i] = NULLOBJECT<T>();
			}
			for (int i = 0; i < list.Count; i++)
			{
				newItems[i] = list[i];
			}
		}
		newList.AddRange(newItems);
		return newList;
	}


	/// <summary>
	/// Walks the hierarchy depth-first so every descendant gets the layer.
	/// </summary>
	private void SetLayerRecursively(GameObject obj, int newLayer)
	{
		if (null == obj)
		{
			return;
		}
		obj.layer = newLayer;

		foreach (Transform child in obj.transform)
		{
			if (null == child)
			{
				continue;
			}
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}
}
