/*
 * Placement strategy that copies the transform of the object with the same index in another
 * element's CreatedObjects, so new objects can sit exactly on earlier spawns. Without a dependent
 * element, or past the end of its list, position is negative infinity, rotation identity and scale
 * one.
 */
using UnityEngine;

public class HODLLevelElementPositioning_Existing : HODLLevelElementPositioning
{
    /// <summary>
    /// This element must have generated before these methods are queried, or its list will be
    /// shorter than expected.
    /// </summary>
    public HODLLevelElement dependentElement;

    public override Vector3 CalculatePosition(HODLLevelElement element, int objectindex, int numobjects)
    {
        if (dependentElement && objectindex < dependentElement.CreatedObjects.Count)
        {
            return dependentElement.CreatedObjects[objectindex].transform.position;
        }
        return Vector3.negativeInfinity;
    }


    public override Quaternion CalculateRotation(HODLLevelElement element, int objectindex, int numobjects)
    {
        if (dependentElement && objectindex < dependentElement.CreatedObjects.Count)
        {
            return dependentElement.CreatedObjects[objectindex].transform.rotation;
        }
        return Quaternion.identity;
    }

    public override Vector3 CalculateScale(HODLLevelElement element, int objectindex, int numobjects)
    {
        if (dependentElement && objectindex < dependentElement.CreatedObjects.Count)
        {
            return dependentElement.CreatedObjects[objectindex].transform.localScale;
        }
        return Vector3.one;
    }
}
