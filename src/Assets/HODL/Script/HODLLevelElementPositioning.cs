/*
 * Default placement strategy for level objects: any object index gets the origin, identity
 * rotation and unit scale, and subclasses override each method per index.
 */
using UnityEngine;

public class HODLLevelElementPositioning : MonoBehaviour
{
    public virtual Vector3 CalculatePosition(HODLLevelElement element, int objectindex, int numobjects)
    {
        return Vector3.zero;
    }

    public virtual Quaternion CalculateRotation(HODLLevelElement element, int objectindex, int numobjects)
    {
        return Quaternion.identity;
    }

    public virtual Vector3 CalculateScale(HODLLevelElement element, int objectindex, int numobjects)
    {
        return Vector3.one;
    }
}
