/*
 * Buff that sets mana regeneration to 99999 and divides the calculated damage by four (40 becomes
 * 10) before the base buff's handling runs.
 */
using UnityEngine;

public class HODLPowerBuff : BasicBuff
{
    protected override void RegenerationCalculationEffect(RegenerationCalculationEventArgs obj)
    {
        obj.ManaRegeneration = 99999;
        base.RegenerationCalculationEffect(obj);
    }

    protected override void DamageCalculationEffect(DamageCalculationEventArgs obj)
    {
        obj.Damage /= 4f;
        base.DamageCalculationEffect(obj);
    }
}
