/*
 * Hides every MeshRenderer under Root while IsInvisible is set, and also every non-trigger
 * Collider when IncludeColliders is on. Update reapplies the hiding each frame, so renderers that
 * appear or are re-enabled later are hidden too. MakeVisible re-enables them once and clears the
 * flag. Root defaults to the transform of the nearest parent ShipController.
 */
using UnityEngine;

public class MeshEffect_Invisibility : MonoBehaviour
{
    public bool IsInvisible { get; private set; }
    public bool IncludeColliders;
    public Transform Root;
    public bool StartInvisible;

    void OnEnable()
    {
        if (StartInvisible)
        {
            MakeInvisible();
        }
        if (!Root)
        {
            // This runs after MakeInvisible, which only sets the flag, so Root is assigned before
            // the first Update needs it.
            Root = GetComponentInParent<ShipController>().transform;
        }
    }
    public void MakeInvisible()
    {
        IsInvisible = true;

    }
    public void MakeVisible()
    {
        MeshRenderer[] meshRenderers = Root.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer rend in meshRenderers)
        {
            rend.enabled = true;
        }
        // Triggers are skipped both here and in Update, so trigger volumes keep whatever state
        // they had.
        if (IncludeColliders)
        {
            Collider[] colliders = Root.GetComponentsInChildren<Collider>();
            foreach (var item in colliders)
            {
                if (!item.isTrigger)
                    item.enabled = true;
            }
        }
        IsInvisible = false;
    }
    void Update()
    {
        if (IsInvisible)
        {
            MeshRenderer[] meshRenderers = Root.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer rend in meshRenderers)
            {
                rend.enabled = false;
            }
            if (IncludeColliders)
            {
                Collider[] colliders = Root.GetComponentsInChildren<Collider>();
                foreach (var item in colliders)
                {
                    if (!item.isTrigger)
                        item.enabled = false;
                }
            }
        }
    }
}
