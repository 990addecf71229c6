/*
 * Overrides or scales each bullet's linear and angular speed, and always sets its
 * angularDirection. For each speed, the fixed value is applied first, a random value replaces it
 * when the random flag is also set, and the multiplier is applied last in every case. For example,
 * Velocity 10 with multiplier 2 gives 20; with neither flag set, only the bullet's existing speed
 * is multiplied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class BulletLauncherModifier_Velocity : BulletLauncherModifier
{

    public bool OverrideVelocity = false;
    public bool RandomVelocity;
    public float Velocity;
    public float VelocityMin;
    public float VelocityMax;
    public float VelocityMultiplier = 1;

    public bool OverrideAngularVelocity;
    public bool RandomAngularVelocity;
    public float AngularVelocity;
    public float AngularVelocityMin;
    public float AngularVelocityMax;
    public float AngularVelocityMultiplier = 1;

    public Vector3 AngularDirection=new Vector3(0, 0, 1);


    public override void ModifyBullets(List<BulletScript> launchedBullets)
    {
        for (int i = 0; i < launchedBullets.Count; i++)
        {
            launchedBullets[i].angularDirection = AngularDirection;
            if (OverrideVelocity)
            {
                launchedBullets[i].moveSpeed = Velocity;
            }

            if (RandomVelocity)
            {
                launchedBullets[i].moveSpeed = UnityEngine.Random.Range(VelocityMin, VelocityMax);
            }
            launchedBullets[i].moveSpeed *= VelocityMultiplier;

            if (OverrideAngularVelocity)
            {
                launchedBullets[i].angularSpeed = AngularVelocity;
            }

            if (RandomAngularVelocity)
            {
                launchedBullets[i].angularSpeed = UnityEngine.Random.Range(AngularVelocityMin, AngularVelocityMax);
            }
            launchedBullets[i].angularSpeed *= AngularVelocityMultiplier;
        }
    }
}
