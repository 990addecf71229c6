/*
 * Deals DamagePerSecond of DamageType to the buffed target every physics step while time remains.
 * It plays BuffEffect when on a ship and stops it on expiry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageOverTimeBuff : BasicBuff
{
    public ParticleSystem BuffEffect;
    public ElementType DamageType;
    public float DamagePerSecond = 10;
    protected override IEnumerator InitializeBuff()
    {
        // The effect only starts when a ShipController sits above the buff.
        if (GetComponentInParent<ShipController>() && BuffEffect)
        {
            BuffEffect.Play();
        }
        yield break;
    }

    private void FixedUpdate()
    {
        if (CurrentDuration > 0 && Data)
        {
            // Scaled by fixedDeltaTime so the damage adds up to DamagePerSecond, e.g. 10 per
            // second at 0.02 s steps is 0.2 per step. The damage source is passed as null.
            Data.DoDamage(DamagePerSecond * Time.fixedDeltaTime, null, DamageType);
        }
    }

    protected override IEnumerator ExpireBuff()
    {
        if (BuffEffect)
        {
            BuffEffect.Stop();
        }
        yield break;
    }
}
