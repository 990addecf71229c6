/*
 * Filters trigger contacts and forwards them as UnityEvents and as virtual ZoneEnter, ZoneStay and
 * ZoneExit hooks for subclasses. Every handler applies the same gate in the same order: trigger
 * colliders only with AllowTriggers, component enabled, layer in CollisionLayer, not Locked,
 * whitelist membership, and optionally a Player component. The 2D path and ApplyTrigger build an
 * enter from the first accepted stay, using HasEntered. The 3D path uses real enter, stay and exit
 * messages. With DisableAfterTrigger, the first accepted contact disables the component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
public class TriggerZone : MonoBehaviour
{
    public bool DisableAfterTrigger = true;
    /// <summary>
    /// Not serialized, so it starts false on every load unless code sets it, and other trigger
    /// colliders are ignored.
    /// </summary>
    [System.NonSerialized]
    public bool AllowTriggers;
    public bool Locked;
    public bool PlayerOnly;
    public bool UseWhitelist;
    public bool HasEntered;
    public List<GameObject> Whitelist = new List<GameObject>();

    [Header("Frame Settings:")]
    public bool UseDuration;
    public int FrameDuration;
    public int currentFrame = 0;

    [Header("Events")]
    public LayerMask CollisionLayer = -1;
    public UnityEvent triggerobject_enter;
    public UnityEvent triggerobject_stay;
    public UnityEvent triggerobject_exit;

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.isTrigger && !AllowTriggers)
            return;

        // Unity still delivers trigger messages to a disabled MonoBehaviour, so this check is what
        // makes disabling the zone take effect.
        if (!enabled)
            return;

        if (!CollisionLayer.Contains(other.gameObject.layer))
            return;

        if (Locked)
            return;

        if (UseWhitelist && !Whitelist.Contains(other.gameObject))
            return;

        // GetComponentInParent looks on the object itself and then up through its ancestors.
        if (PlayerOnly && !other.gameObject.GetComponentInParent<Player>())
            return;

        if (!HasEntered) // no enter message in 2D: the first stay enters
        {
            ZoneEnter(other.gameObject);
            triggerobject_enter.Invoke();
            HasEntered = true;
        }

        ZoneStay(other.gameObject);
        triggerobject_stay.Invoke();

        if (DisableAfterTrigger)
            enabled = false;
    }

    /// <summary>
    /// Manual entry point for code or events; it has no collider, so the trigger-collider filter is
    /// skipped.
    /// </summary>
    public void ApplyTrigger(GameObject other)
    {
        if (!enabled)
            return;

        if (!CollisionLayer.Contains(other.gameObject.layer))
            return;

        if (Locked)
            return;

        if (UseWhitelist && !Whitelist.Contains(other.gameObject))
            return;

        if (PlayerOnly && !other.gameObject.GetComponentInParent<Player>())
            return;

        if (!HasEntered) // the first application enters
        {
            // Here the UnityEvent fires before ZoneEnter, the reverse of the 2D handler's order.
            triggerobject_enter.Invoke();
            ZoneEnter(other.gameObject);
            HasEntered = true;
        }

        triggerobject_stay.Invoke();
        ZoneStay(other.gameObject);

        if (DisableAfterTrigger)
            enabled = false;
    }

    public void UnapplyTrigger(GameObject other)
    {
        if (!enabled)
            return;

        if (!CollisionLayer.Contains(other.gameObject.layer))
            return;

        if (Locked)
            return;

        if (UseWhitelist && !Whitelist.Contains(other.gameObject))
            return;

        if (PlayerOnly && !other.gameObject.GetComponentInParent<Player>())
            return;

        // Clearing HasEntered lets the next accepted stay or ApplyTrigger raise an enter again.
        HasEntered = false;

        ZoneExit(other.gameObject);
        triggerobject_exit.Invoke();

        if (DisableAfterTrigger)
            enabled = false;
    }

#region hybridevents

    public void OnTriggerEnter(Collider other)
    {
        if (other.isTrigger && !AllowTriggers)
            return;

        if (!enabled)
            return;

        if (!CollisionLayer.Contains(other.gameObject.layer))
            return;

        if (Locked)
            return;

        if (UseWhitelist && !Whitelist.Contains(other.gameObject))
            return;

        if (PlayerOnly && !other.gameObject.GetComponentInParent<Player>())
            return;

        // The 3D enter does not set HasEntered, so with DisableAfterTrigger off the stay handler
        // never adds a second enter.
        ZoneEnter(other.gameObject);
        triggerobject_enter.Invoke();

        if (DisableAfterTrigger)
            enabled = false;
    }

    public void OnTriggerStay(Collider other)
    {
        if (other.isTrigger && !AllowTriggers)
            return;

        if (!enabled)
            return;

        if (!CollisionLayer.Contains(other.gameObject.layer))
            return;

        if (Locked)
            return;

        if (UseWhitelist && !Whitelist.Contains(other.gameObject))
            return;

        if (PlayerOnly && !other.gameObject.GetComponentInParent<Player>())
            return;

        // In 3D, a stay only builds an enter when DisableAfterTrigger is set; otherwise enters
        // come solely from OnTriggerEnter.
        if (!HasEntered && DisableAfterTrigger)
        {
            triggerobject_enter.Invoke();
            ZoneEnter(other.gameObject);
            HasEntered = true;
        }

        triggerobject_stay.Invoke();
        ZoneStay(other.gameObject);


        if (DisableAfterTrigger)
            enabled = false;
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.isTrigger && !AllowTriggers)
            return;

        if (!enabled)
            return;

        if (!CollisionLayer.Contains(other.gameObject.layer))
            return;

        if (Locked)
            return;

        if (UseWhitelist && !Whitelist.Contains(other.gameObject))
            return;

        if (PlayerOnly && !other.gameObject.GetComponentInParent<Player>())
            return;

        HasEntered = false;

        ZoneExit(other.gameObject);
        triggerobject_exit.Invoke();

        if (DisableAfterTrigger)
            enabled = false;
    }

#endregion

    protected virtual void ZoneEnter(GameObject other)
    {
    }

    protected virtual void ZoneStay(GameObject other)
    {
    }

    protected virtual void ZoneExit(GameObject other)
    {
    }

    /// <summary>
    /// With FrameDuration 50 at a 0.02 s step, the zone disables itself after about 1 second.
    /// FrameDuration 0 disables it on the first step, since 0 - 1 &lt;= 0.
    /// </summary>
    void FixedUpdate()
    {
        if (UseDuration)
        {
            currentFrame--;

            if (currentFrame <= 0)
                enabled = false;
        }
    }

    void OnEnable()
    {
        // Every enable restarts the countdown and calls Initialize, including re-enables from
        // TriggerZoneGroup.
        currentFrame = FrameDuration;
        Initialize();
    }

    protected virtual void Initialize()
    {
    }
}
