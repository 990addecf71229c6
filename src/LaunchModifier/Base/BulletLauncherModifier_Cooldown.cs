/*
 * Multiplies the cooldown passed along the controller's modifier chain by CooldownMultiplier, then
 * hands it to the base, which returns it unchanged; 0.5 s with a multiplier of 0.5 becomes 0.25 s.
 */
using System;
using UnityEngine;

[Serializable]
public class BulletLauncherModifier_Cooldown : BulletLauncherModifier
{
    public float CooldownMultiplier=1;

    public override float ModifyCooldown(BulletLauncherController bulletLauncherController, float currentCooldown)
    {
        currentCooldown *= CooldownMultiplier;
        return base.ModifyCooldown(bulletLauncherController, currentCooldown);
    }
}
