/*
 * Sets the object's rotation to Euler angles drawn per axis between RotationMin and RotationMax,
 * in local or world space as RotationSpace chooses. CleanUp sets the midpoint of each range
 * instead, not the rotation the object had before Apply.
 */
using System;
using UnityEngine;
using Sollevik.Math;


public class RandomRotation : MonoBehaviour, IObjectRandomizer
{
    public Vector3 RotationMin;
    public Vector3 RotationMax;

    public Space RotationSpace;

    public bool ApplyOnStart;

    // Use this for initialization
    private void Start()
    {
        if (ApplyOnStart)
        {
            Apply();
        }
    }


    public void Apply()
    {
        Vector3 Output = new Vector3();
        Output.x = UnityEngine.Random.Range(RotationMin.x, RotationMax.x);
        Output.y = UnityEngine.Random.Range(RotationMin.y, RotationMax.y);
        Output.z = UnityEngine.Random.Range(RotationMin.z, RotationMax.z);

        if(RotationSpace == Space.Self)
        {
            // Replaces the current rotation rather than adding to it, so a rotation set in the
            // scene is lost.
            transform.localRotation = Quaternion.Euler(Output);
        }
        if (RotationSpace == Space.World)
        {
            transform.rotation = Quaternion.Euler(Output);
        }
    }

    public void CleanUp()
    {
        Vector3 Output = new Vector3();
        // Midpoint per axis: e.g. min -30 and max 90 gives 30 degrees.
        Output.x = (RotationMin.x + RotationMax.x)/2;
        Output.y = (RotationMin.y + RotationMax.y) / 2;
        Output.z = (RotationMin.z + RotationMax.z) / 2;

        if (RotationSpace == Space.Self)
        {
            transform.localRotation = Quaternion.Euler(Output);
        }
        if (RotationSpace == Space.World)
        {
            transform.rotation = Quaternion.Euler(Output);
        }
    }
}
