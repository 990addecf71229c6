/*
 * Places the object at InitialPosition plus a random per-axis offset drawn between PositionMin and
 * PositionMax, in local or world space as PositionSpace chooses; CleanUp puts it back at
 * InitialPosition. Ticking ResetInitialPosition in the inspector stores the current position as
 * InitialPosition the next time gizmos are drawn, then clears the flag.
 */
using System;
using UnityEngine;
using Sollevik.Math;



public class RandomPosition : MonoBehaviour, IObjectRandomizer
{
    /// <summary>
    /// Base point the random offset is added to; only ResetInitialPosition or the inspector sets
    /// it, so it stays the zero vector until then.
    /// </summary>
    public Vector3 InitialPosition;
    public Vector3 PositionMin;
    public Vector3 PositionMax;

    public Space PositionSpace;

    public bool ApplyOnStart;
    public bool ResetInitialPosition;

    private void OnDrawGizmos()
    {
        if(ResetInitialPosition)
        {
            ResetInitialPosition = false;
            if(PositionSpace == Space.Self)
            {
                InitialPosition = transform.localPosition;
            }
            if(PositionSpace == Space.World)
            {
                InitialPosition = transform.position;
            }
        }
    }


    private void Start()
    {
        if(ApplyOnStart)
        {
            Apply();
        }
    }


    public void Apply()
    {
        Vector3 Output = new Vector3();
        // Float Random.Range includes both ends; e.g. min 0 and max 2 gives an offset anywhere
        // from 0 to 2 on that axis.
        Output.x = UnityEngine.Random.Range(PositionMin.x, PositionMax.x);
        Output.y = UnityEngine.Random.Range(PositionMin.y, PositionMax.y);
        Output.z = UnityEngine.Random.Range(PositionMin.z, PositionMax.z);

        if (PositionSpace == Space.Self)
        {
            transform.localPosition = InitialPosition + Output;
        }
        if (PositionSpace == Space.World)
        {
            transform.position = InitialPosition + Output;
        }
    }

    public void CleanUp()
    {
        if (PositionSpace == Space.Self)
        {
            transform.localPosition = InitialPosition;
        }
        if (PositionSpace == Space.World)
        {
            transform.position = InitialPosition;
        }
    }
}
