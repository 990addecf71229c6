/*
 * Marks the object that holds meshes produced from shared procedural data.
 */
using UnityEngine;

public class ProceduralContentRoot : MonoBehaviour
{
    
}
