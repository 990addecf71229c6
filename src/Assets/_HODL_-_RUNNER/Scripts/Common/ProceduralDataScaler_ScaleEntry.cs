/*
 * Per-object scale bounds that a parent ProceduralDataScaler lerps between using its Value.
 */
using UnityEngine;

public class ProceduralDataScaler_ScaleEntry : MonoBehaviour
{
    public Vector3 ScaleMin = new Vector3(0, 0, 0);
    public Vector3 ScaleMax = new Vector3(1, 1, 1);
}
