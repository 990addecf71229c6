/*
 * Sets launch power during the generate pass. If bullets already exist, the first always gets
 * Power outright, and the rest get it added or assigned only when allBullets is set. With an empty
 * list it fires one launcher bullet instead, adding Power to or replacing the launcher's power,
 * which also suppresses the controller's default shot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BulletLauncherModifier_Power : BulletLauncherModifier
{
    public float Power=1;
    public bool allBullets;
    public bool Additive = false;

    public override void GenerateBullets(List<BulletScript> launchedBullets, BulletLauncherController bulletLauncherController)
    {
        if(launchedBullets.Count > 0)
        {
            launchedBullets[0].Power = Power;
            if(allBullets)
            {
                for (int i = 1; i < launchedBullets.Count; i++)
                {
                    if (Additive)
                        launchedBullets[i].Power += Power;
                    else
                        launchedBullets[i].Power = Power;
                }
            }
        }
        else
        {
            var bullet = bulletLauncherController.Launcher._LaunchBullet();
            if (Additive)
                bullet.Power += Power;
            else
                bullet.Power = Power;
            launchedBullets.Add(bullet);
        }
    }
}
