/*
 * Marker component that AttachModel uses to find and remove earlier attachments.
 */
using UnityEngine;

public class ItemAttachment : MonoBehaviour
{

}
