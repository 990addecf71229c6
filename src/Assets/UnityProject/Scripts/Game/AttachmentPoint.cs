using System;
using UnityEngine;


/// <summary>
/// Attach Points can be used on an object to indicate an orientation offc the object, that can be used for scripted animations and effects
/// </summary>
public class AttachmentPoint : MonoBehaviour
{
    public string AttachmentID = "";

    /// <summary>
    ///  Returns the attachment point under 'start'
    /// </summary>
    public static Transform GetAttachment(string ID, Transform start)
    {
        // Searches from the nearest GameobjectData on 'start' or its ancestors down through all
        // its children, so sibling branches count; that component must exist.
        AttachmentPoint[] ap = start.GetComponentInParent<GameobjectData>().GetComponentsInChildren<AttachmentPoint>();
        for (int i = 0; i < ap.Length; i++)
        {
            // Case-sensitive ordinal match; the first hit in hierarchy order wins, and null means
            // no match.
            if(ap[i].AttachmentID.Equals(ID))
            {
                return ap[i].transform;
            }
        }
        return null;
    }
}
