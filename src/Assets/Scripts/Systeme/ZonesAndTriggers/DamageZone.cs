/*
 * Damages each GameobjectData inside the zone on every stay call, emits an impact effect, and
 * applies the listed buffs. The owner's own objects are skipped. With SingleHit, each target is
 * hit once until Initialize clears the set.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageZone : TriggerZone, IOwnable
{
    public bool FetchOwner;
    public float Damage;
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
        // Without FetchOwner, Owner comes only through the IOwnable setter; left null, no object
        // is skipped.
        if (FetchOwner)
        {
            Owner = GetComponentInParent<GameobjectData>();
        }

        if (SingleHit)
        {
            // Clearing on re-initialization lets SingleHit targets be hit again.
            if (HitEnemies == null) HitEnemies = new();
            else HitEnemies.Clear();
        }
    }

    protected override void ZoneStay(GameObject other)
    {
        if (Owner)
        {
            foreach (var item in other.GetComponentsInParent<GameobjectData>())
            {
                if (item == Owner) { return; }
            }

        }
        GameobjectData data = other.GetComponentInParent<GameobjectData>();
        if (data)
        {
            if (SingleHit)
            {
                if (HitEnemies.Contains(data)) return;
                HitEnemies.Add(data);
            }

            // The damage source passed is null, unlike BossCollisionZone, which passes Owner.
            data.DoDamage(Damage, null, Type);

            if (ImpactEffect)
            {
                ImpactEffect.transform.position = other.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position);
                ImpactEffect.Emit(ImpactEmissionRate);
            }

            for (int i = 0; i < BuffsToApply.Count; i++)
            {
                BuffsToApply[i].ApplyInstancedBuff(data);
            }
        }
    }
}
