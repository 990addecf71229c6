/*
 * A buff that scales damage by DamageMultiplier while damage is calculated. On each damage event
 * it counts the hit, rescales OnHitScaler to the hit count and plays OnHitEffect when one is set.
 * InitializeBuff zeroes both counters and finishes at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletHitCounter : BasicBuff
{
    public float AccumulatedDamage=0;
    public int ProjectileHits=0;

    public ProceduralDataScaler OnHitScaler;

    public ParticleSystem OnHitEffect;
    public float DamageMultiplier=1;

    protected override void DamageCalculationEffect(DamageCalculationEventArgs obj)
    {
        obj.Damage *= DamageMultiplier;
    }

    protected override void OnDamagedEffect(DamageCalculationEventArgs obj)
    {
        ProjectileHits++;
        if (OnHitScaler)
        {
            OnHitScaler.SetScale(ProjectileHits);
        }
        if (OnHitEffect)
        {
           OnHitEffect.Play();
        }
    }

    protected override IEnumerator InitializeBuff()
    {
        AccumulatedDamage = 0;
        ProjectileHits = 0;
        yield break;
    }
}
