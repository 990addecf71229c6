/*
 * Spawns a volley through the controller's launcher. First it fires Bullets shots fanned around
 * the controller's own z rotation, then one extra shot from each non-null proxy in Launchers, at
 * that proxy's position and direction. Every spawned bullet gets its power from calculatepower and
 * is appended to the shared list, so the later ModifyBullets pass sees them all. Because this runs
 * in GenerateBullets, adding anything stops the controller from firing its default single shot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BulletLauncherModifier_MultiProjectile : BulletLauncherModifier
{
    /// <summary>
    /// Normal fans shots DistributionAngle degrees apart and centred on the aim, Even spreads them
    /// over the full circle, and Random picks any whole degree.
    /// </summary>
    public enum Distributeion
    {
        Normal,
        Even,
        Random
    }

    public int Bullets;
    public Distributeion AngleDistribution;
    public int DistributionAngle=15;

    public float Power=1;
    public float Power_Falloff=1;
    public BulletLauncherProxy[] Launchers;

    public bool RandomizePower;
    public float PowerMin;
    public float PowerMax;

    public override void GenerateBullets(List<BulletScript> launchedBullets, BulletLauncherController bulletLauncherController)
    {
        for (int i = 0; i < Bullets; i++)
        {
            int angle = 0;
            switch (AngleDistribution)
            {
                case Distributeion.Normal:
                    // The fan is centred with integer math. Three bullets at 15 give -15, 0, 15,
                    // while four give (3*15)/2 = 22 as the shift, so -22, -7, 8, 23.
                    angle = (i * DistributionAngle);
                    angle -= ((Bullets-1) * DistributionAngle)/2;
                    break;
                case Distributeion.Even:
                    // 360 / Bullets is integer division, so seven bullets step 51 degrees apart;
                    // with Bullets at 0 the loop never runs, so this never divides by zero.
                    angle = (360 / Bullets) * (i);
                    break;
                case Distributeion.Random:
                    // The int overload excludes the upper bound, so angles run from 0 to 359.
                    angle = UnityEngine.Random.Range(0, 360);
                    break;
            }

            var rotation = bulletLauncherController.transform.rotation;
            Vector3 euler = rotation.eulerAngles;
            euler.z += angle;

            var bullet= bulletLauncherController.Launcher._LaunchBullet(bulletLauncherController.Launcher.power, bulletLauncherController.transform.position, Quaternion.Euler(euler));
            // Replaces the launcher power that _LaunchBullet applied.
            bullet.Power = calculatepower(i);
            launchedBullets.Add(bullet);
        }

        for (int i = 0; i < Launchers.Length; i++)
        {
            if (Launchers[i] == null)
                continue;

            BulletScript bullet = bulletLauncherController.Launcher._LaunchBullet(bulletLauncherController.Launcher.power, Launchers[i].GetPosition(), Launchers[i].GetDirection());
            // Proxy shots reuse their array index, so proxy 0 gets the same power as fan bullet 0.
            bullet.Power = calculatepower(i);
            launchedBullets.Add(bullet);
        }
    }

    private float calculatepower(int bulletNumber)
    {
        if (RandomizePower)
        {
            return UnityEngine.Random.Range(PowerMin, PowerMax);
        }
        else
        {
            // Power falls off with distance from index Bullets / 2 (integer division). With 5
            // bullets, Power 1 and falloff 0.5, indices 0 to 4 get 0.25, 0.5, 1, 0.5, 0.25.
            return Power * Mathf.Pow(Power_Falloff, Mathf.Abs(bulletNumber- Bullets / 2));
        }
    }
}
