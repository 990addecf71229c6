/*
 * Gives each launched bullet a random Lifetime between LifetimeMinMax.x and .y. It then copies
 * that into currentLifetime, so the new lifetime counts down from full rather than from an earlier
 * remainder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BulletLauncherModifier_Lifetime : BulletLauncherModifier
{
    public Vector2 LifetimeMinMax;

    public override void ModifyBullets(List<BulletScript> launchedBullets)
    {
        for (int i = 0; i < launchedBullets.Count; i++)
        {
            launchedBullets[i].Lifetime = UnityEngine.Random.Range(LifetimeMinMax.x, LifetimeMinMax.y);
            launchedBullets[i].currentLifetime = launchedBullets[i].Lifetime;
        }
    }
}
