/*
 * A buff that surrounds the ship with a damaging trigger copy of its colliders while active.
 * InitializeBuff clones the parent ShipController's ColliderRoot, adds a DamageAura set up from
 * this buff's fields, scales it by ColliderScale, turns every collider into a trigger and adds a
 * kinematic Rigidbody. Update keeps the copy on the target's position, and ExpireBuff destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageAuraBuff : BasicBuff
{
    [Tooltip("Damage the enemy recieves by colliding with me.")]
    public float Damage = 3;
    public RandomPitch CollisionSound;
    public ParticleSystem CollisionEffect;
    public int CollisionEffectEmissionRate = 3;
    public ElementType DamageType = ElementType.Physical;
    public float ColliderScale = 1.1f;

    private DamageAura currentAura;
    protected override IEnumerator InitializeBuff()
    {
        var parent = GetComponentInParent<ShipController>();
        // This needs a ShipController above the buff. The clone is created at the scene root
        // rather than under the ship, so Update has to move it.
        currentAura = Instantiate(parent.ColliderRoot).AddComponent<DamageAura>();
        currentAura.Damage = Damage;
        currentAura.CollisionSound = CollisionSound;
        currentAura.CollisionEffect = CollisionEffect;
        currentAura.CollisionEffectEmissionRate = CollisionEffectEmissionRate;
        currentAura.DamageType = DamageType;
        currentAura.transform.localScale = currentAura.transform.localScale * ColliderScale;

        foreach (var item in currentAura.GetComponentsInChildren<Collider>(true))
        {
            item.isTrigger = true;
        }

        // A kinematic Rigidbody lets the triggers report overlaps while the object is moved by
        // script.
        currentAura.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        // Activated explicitly so the clone is active even if ColliderRoot was inactive.
        currentAura.gameObject.SetActive(true);
        yield break;
    }

    protected override IEnumerator ExpireBuff()
    {
        if (currentAura)
        {
            Destroy(currentAura.gameObject);
        }
        yield break;
    }

    private void Update()
    {
        if (currentAura && Data)
        {
            // Only position follows the target; rotation stays as it was when cloned.
            currentAura.transform.position = Data.transform.position;
        }
    }
}
