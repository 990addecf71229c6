/*
 * Gives every launched bullet a fixed health by overwriting both MaxHealth and current Health in
 * its object data with Health, replacing whatever values the bullet had.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BulletLauncherModifier_Health : BulletLauncherModifier
{
    public float Health=1;

    public override void ModifyBullets(List<BulletScript> launchedBullets)
    {
        for (int i = 0; i < launchedBullets.Count; i++)
        {
            launchedBullets[i]._ObjectData.MaxHealth = Health;
            launchedBullets[i]._ObjectData.Health = Health;
        }
    }
}
