/*
 * Serializable holder of a GUID string made in the constructor; converts implicitly to that
 * string, or to an empty string when the reference is null.
 */
using System;
using UnityEngine;



/// <summary>
/// A unique ID witch can get serialized
/// </summary>
[Serializable]
public class UniqueId
{
    public static int CurrentInstanceID=0;
    public static string CurrentUniqueID="";

    public UniqueId()
    {
        uniqueId = Guid.NewGuid().ToString();
    }

    public string uniqueId;

    public void OnAfterDeserialize()
    {
        
    }
    public void OnBeforeSerialize()
    {
        
    }
    public static implicit operator string(UniqueId d)
    {
        return d == null ? "" : d.uniqueId;
    }
}
