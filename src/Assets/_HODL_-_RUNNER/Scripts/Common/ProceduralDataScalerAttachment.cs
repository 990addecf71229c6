/*
 * Keeps one instance of a ProceduralDataScaler prefab outside this object's hierarchy and makes it
 * follow this object every frame. OnEnable creates the instance when none is assigned, or resets a
 * kept one, then starts it shrinking and hides it. EnableAttachment shows it and grows it,
 * optionally caching an attachment point and the parent ShipController; DisableAttachment shrinks
 * it. Because the instance is not parented here, OnDisable hides it and OnDestroy destroys it.
 */
using UnityEngine;

public class ProceduralDataScalerAttachment : MonoBehaviour
{
    public ProceduralDataScaler AttachmentPrefab;
    public bool ApplyScale = true;
    public bool UseAttachmentPoint;
    public bool ApplyRotation;
    public bool UseShipRotation;
    public bool ClearZ;
    public string AttachmentID;

    public ProceduralDataScaler currentAttachment;
    Transform attachmentPoint;
    ShipController ship;
    private void OnEnable()
    {
        // The instance is reused across enable cycles; a reused one is unparented and has its
        // rotation and scale reset.
        if (!currentAttachment) currentAttachment = Instantiate(AttachmentPrefab);
        else
        {
            currentAttachment.transform.SetParent(null);
            currentAttachment.transform.localRotation = Quaternion.identity;
            currentAttachment.transform.localScale = Vector3.one;
        }
        currentAttachment.Shrink();
        currentAttachment.gameObject.SetActive(false);
        // The layer is copied to the instance and its child transforms so it matches this object's
        // layer.
        currentAttachment.gameObject.layer = this.gameObject.layer;
        foreach (Transform item in currentAttachment.GetComponentsInChildren<Transform>())
        {
            item.gameObject.layer = this.gameObject.layer;
        }
    }
    public void EnableAttachment()
    {
        currentAttachment.gameObject.layer = this.gameObject.layer;
        foreach (Transform item in currentAttachment.GetComponentsInChildren<Transform>())
        {
            item.gameObject.layer = this.gameObject.layer;
        }
        currentAttachment.gameObject.SetActive(true);
        if(ApplyScale) currentAttachment.Grow();
        // The attachment point is looked up only once and then cached.
        if(UseAttachmentPoint)
            if(!attachmentPoint)
            attachmentPoint = AttachmentPoint.GetAttachment(AttachmentID, this.transform);
        ship = GetComponentInParent<ShipController>();
    }
    public void DisableAttachment()
    {
        if(ApplyScale) currentAttachment.Shrink();
    }

    private void Update()
    {
        // Position and rotation are copied each frame instead of parenting. Rotation comes from
        // the attachment point if there is one, else from the ship when UseShipRotation is set,
        // else from this transform.
        var pos = currentAttachment.transform.position;
        if (attachmentPoint)
        {
            pos = attachmentPoint.position;
            if(ApplyRotation)
            {
                currentAttachment.transform.rotation = attachmentPoint.rotation;
            }
        }
        else
        {
            pos = this.transform.position;
            if(ApplyRotation)
            {
                if (UseShipRotation && ship)
                {
                    currentAttachment.transform.rotation = ship.transform.rotation;
                }
                else
                {
                    currentAttachment.transform.rotation = this.transform.rotation;
                }
            }
        }
        // ClearZ flattens the final position onto z = 0.
        if (ClearZ) pos.z = 0;
        currentAttachment.transform.position = pos;
    }

    private void OnDestroy()
    {
        if(currentAttachment) Destroy(currentAttachment.gameObject);
    }
    private void OnDisable()
    {
        if(currentAttachment) currentAttachment.gameObject.SetActive(false);
    }
}
