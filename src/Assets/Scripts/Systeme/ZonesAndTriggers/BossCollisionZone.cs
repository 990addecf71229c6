/*
 * A trigger zone placed under an owner that damages each GameobjectData it touches on every stay
 * call. Objects under a ShipController take ShipCollisionDamage; others take
 * NormalCollisionDamage. Each listed buff is then applied. Entering bullets are given the owner's
 * object as their hit target, other trigger zones get this object applied as a trigger, and the
 * owner's own parts are skipped. With SingleHit, each target is hit once until Initialize clears
 * the set.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossCollisionZone : TriggerZone, IOwnable
{
    public float ShipCollisionDamage;
    public float NormalCollisionDamage;
    public ElementType Type;
    public List<BasicBuff> BuffsToApply = new();

    public bool SingleHit;
    HashSet<GameobjectData> HitEnemies;

    public ParticleSystem ImpactEffect;
    public int ImpactEmissionRate = 3;
    [HideInInspector]
    public float OriginalDamage;

    public GameobjectData Owner { get; set; }

    protected override void Initialize()
    {
        // Without a GameobjectData above this zone, Owner stays null and ZoneEnter does nothing.
        AllowTriggers = true;
        Owner = GetComponentInParent<GameobjectData>();

        if (SingleHit)
        {
            // HitEnemies exists only if SingleHit was on when Initialize ran.
            if (HitEnemies == null) HitEnemies = new();
            else HitEnemies.Clear();
        }
    }

    protected override void ZoneEnter(GameObject other)
    {
        if (!Owner) return;
        BulletScript script = other.GetComponent<BulletScript>();
        // The bullet receives the owner's GameObject as what it hit.
        if (script) script.Hit(Owner.gameObject);

        if (ImpactEffect)
        {
            ImpactEffect.transform.position = other.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position);
            ImpactEffect.Emit(ImpactEmissionRate);
        }
    }

    protected override void ZoneStay(GameObject other)
    {
        if (Owner)
        {
            // Every GameobjectData up the other object's hierarchy is checked, so any part of the
            // owner is ignored.
            foreach (var item in other.GetComponentsInParent<GameobjectData>())
            {
                if (item == Owner) { return; }
            }

        }

        // A trigger zone gets ApplyTrigger on each stay and takes no damage; ZoneExit undoes this
        // with UnapplyTrigger.
        TriggerZone trigger = other.GetComponent<TriggerZone>();
        if (trigger)
        {

            trigger.ApplyTrigger(gameObject);
            return;
        }

        GameobjectData data = other.GetComponentInParent<GameobjectData>();
        if (data)
        {
            // Without SingleHit, damage and buffs repeat on every stay call.
            if (SingleHit)
            {
                if (HitEnemies.Contains(data)) return;
                HitEnemies.Add(data);
            }

            if (data.GetComponentInParent<ShipController>())
            {
                data.DoDamage(ShipCollisionDamage, Owner, Type);

                if (ImpactEffect)
                {
                    // On stay, only ship hits emit the impact effect; ZoneEnter emits it for
                    // bullets.
                    ImpactEffect.transform.position = other.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position);
                    ImpactEffect.Emit(ImpactEmissionRate);
                }

            }
            else
            {
                data.DoDamage(NormalCollisionDamage, Owner, Type);
            }


            for (int i = 0; i < BuffsToApply.Count; i++)
            {
                BuffsToApply[i].ApplyInstancedBuff(data);
            }
        }
    }

    protected override void ZoneExit(GameObject other)
    {
        TriggerZone trigger = other.GetComponent<TriggerZone>();
        if (trigger)
        {
            trigger.UnapplyTrigger(gameObject);
            return;
        }
    }
}
