/*
 * On AI init, after the base init, awakens each named ability on the parent ship in array order.
 */
using UnityEngine;

public class AI_AwakenAbility : AI_Base {
    public string[] AbilitiesToAwake;

    public override void AIUpdateInit() {
        base.AIUpdateInit();
        ShipController ship = GetComponentInParent<ShipController>();
        for (int i = 0; i < AbilitiesToAwake.Length; i++) {
            ship._AwakeAbility(AbilitiesToAwake[i]);
        }
    }
}
