/*
 * Default placement filter that accepts every candidate; subclasses may adjust or reject one.
 */
using UnityEngine;

public class ProceduralLevelElement_FitnessFunction : MonoBehaviour
{
    public virtual bool FitnessFunction(ref Vector3 position, ref Quaternion rotation, ref Vector3 scale)
    {
        return true;
    }
}
