/*
 * Raises the parent ship's speed by SpeedMultiplier of its current value for the buff's duration.
 * The same amount is taken back on expiry, and BuffEffect plays in between.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeedBuff : BasicBuff
{
    public ParticleSystem BuffEffect;
    public float SpeedMultiplier = 0.5f;
    private float speedChange;

    protected override IEnumerator InitializeBuff()
    {
        ShipController parentShip = GetComponentInParent<ShipController>();
        if (parentShip)
        {
            // The change is stored so that expiry subtracts exactly what was added. For example,
            // speed 10 with multiplier 0.5 adds 5, and 5 is removed later even if speed changed in
            // the meantime.
            speedChange = parentShip.speed * SpeedMultiplier;
            parentShip.speed += speedChange;
            if (BuffEffect)
            {
                BuffEffect.Play();
            }
        }
        yield break;
    }

    protected override IEnumerator ExpireBuff()
    {
        // If no ShipController is found at expiry, the added speed stays.
        ShipController parentShip = GetComponentInParent<ShipController>();
        if (parentShip)
        {
            parentShip.speed -= speedChange;
        }
        if (BuffEffect)
        {
            BuffEffect.Stop();
        }
        yield break;
    }
}
