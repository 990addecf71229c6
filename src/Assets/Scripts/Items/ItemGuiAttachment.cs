/*
 * Keeps the slot's model camera and image from AttachModelOnGui. It re-renders on enable and again
 * 0.2 seconds later, and destroys the render texture when removed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemGuiAttachment : MonoBehaviour
{
	public Camera itemcamera;
	public RawImage itemtexture;

	void OnDestroy()
	{
		if (itemcamera)
		{
			RenderTexture r = itemcamera.targetTexture;
			itemcamera.enabled = false;
			itemcamera.targetTexture = null;
			DestroyImmediate(r);
		}
		if (itemtexture)
		{
			RenderTexture texture = itemtexture.texture as RenderTexture;
			itemtexture.texture = null;
			DestroyImmediate(texture);
		}
	}

    void OnEnable()
    {
        Invoke("RenderItem", 0.2f);
        RenderItem();
    }

    public void RenderItem()
    {
        if (itemcamera)
            itemcamera.Render();
    }
}
