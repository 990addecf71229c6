/*
 * Marker: renderers under this object are skipped when procedural meshes are baked.
 */
using UnityEngine;

public class ProceduralContentIgnore : MonoBehaviour
{
   
}
