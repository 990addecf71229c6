/*
 * A buff that runs one EventSequence when it starts and another when it ends, and waits for the
 * end sequence to finish before its cleanup runs. MakeInvisible and MakeVisible are public
 * switches that turn the target's mesh renderers off or on, and also its solid colliders when
 * IncludeColliders is set. The buff's own code does not call these switches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Invisibility : BasicBuff
{
    public EventSequence OnStartInvisibility;
    public EventSequence OnEndInvisibility;
    public bool IncludeColliders;
    protected override IEnumerator InitializeBuff()
    {
        if (OnStartInvisibility)
        {
            OnStartInvisibility._Startsequence();
        }
        yield break;
    }

    public void MakeInvisible()
    {
        if (Data == null)
            return;

        foreach (var item in Data.GetComponentsInChildren<MeshRenderer>())
        {
            item.enabled = false;
        }

        if (IncludeColliders)
        {
            // Only non-trigger colliders are switched; triggers keep their current state.
            Collider[] collidersToConsider = Data.GetComponentsInChildren<Collider>();
            for (int x = 0; x < collidersToConsider.Length; x++)
            {
                if (!collidersToConsider[x].isTrigger)
                    collidersToConsider[x].enabled = false;
            }
        }
    }

    public void MakeVisible()
    {
        if (Data == null)
            return;

        // This enables every MeshRenderer under the target, including any that were already
        // disabled before MakeInvisible.
        foreach (var item in Data.GetComponentsInChildren<MeshRenderer>())
        {
            item.enabled = true;
        }

        if (IncludeColliders)
        {
            Collider[] collidersToConsider = Data.GetComponentsInChildren<Collider>();
            for (int x = 0; x < collidersToConsider.Length; x++)
            {
                if (!collidersToConsider[x].isTrigger)
                    collidersToConsider[x].enabled = true;
            }
        }
    }

    protected override IEnumerator ExpireBuff()
    {
        if (OnEndInvisibility)
        {
            OnEndInvisibility._Startsequence();
            // Checks once per physics step, holding back the buff's cleanup until the sequence is
            // no longer running.
            while (OnEndInvisibility.IsRunning)
            {
                yield return new WaitForFixedUpdate();
            }
        }
    }
}
