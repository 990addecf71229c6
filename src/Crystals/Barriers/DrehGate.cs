/*
 * Rotates each listed transform about z between its CloseAngle and OpenAngle entry, using
 * CurrentState as the blend and taking the shortest way round; the three lists are matched by
 * index. With Additive set, StopMoving moves the far angle on arrival, so each move keeps turning
 * the same way.
 */
using Sollevik.Core.UniqueID;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;



public class DrehGate : BaseGate
{
    public List<Transform> Objects;

    public List<float> OpenAngle = new List<float>();
    public List<float> CloseAngle = new List<float>();

    public float Additor;
    public bool Additive;

    public override void StateUpdate()
    {
        for (int i = 0; i < Objects.Count; i++)
        {
            Objects[i].eulerAngles = new Vector3(0, 0, Mathf.LerpAngle(CloseAngle[i], OpenAngle[i], CurrentState));
        }
    }

    public override void StopMoving()
    {
        if (Additive)
        {
            for (int i = 0; i < Objects.Count; i++)
            {
                // Example with close 0, open 90 and Additor 90: after opening, the close angle
                // becomes 180, so closing turns on from 90 to 180, and after that the open angle
                // becomes 270.
                if (CurrentState > 0.9)
                {
                    CloseAngle[i] = OpenAngle[i] + Additor;
                }

                if (CurrentState < 0.1)
                {
                    OpenAngle[i] = CloseAngle[i] + Additor;
                }
            }


        }
    }


    private void OnDrawGizmosSelected()
    {
        StateUpdate();
    }
}
