/*
 * Attaches a serializable unique ID to a game object; it has no behaviour.
 */
using UnityEngine;


public class UniqueObject:MonoBehaviour
{
    public UniqueId ID;
}
