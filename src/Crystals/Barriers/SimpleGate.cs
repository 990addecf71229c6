/*
 * Slides the gate between two marker transforms by CurrentState, using the markers' local
 * positions as its own local position. Killer is enabled only while the gate is within 0.01 of
 * fully closed.
 */
using Sollevik.Core.UniqueID;
using UnityEngine;
using UnityEngine.Events;



public class SimpleGate : BaseGate
{
    public Transform OpenPosition;
    public Transform ClosePosition;

    public GameObject Killer;

    public override void StateUpdate()
    {
        Vector3 pos = Vector3.Lerp(ClosePosition.localPosition, OpenPosition.localPosition, CurrentState);
        transform.localPosition = pos;

        if (CurrentState <= 0.01f)
        {
            Killer.SetActive(true);
        }
        else
        {
            Killer.SetActive(false);
        }
    }

    private void OnDrawGizmosSelected()
    {
        StateUpdate();
    }
}
