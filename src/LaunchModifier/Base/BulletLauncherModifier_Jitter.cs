/*
 * Makes sure each launched bullet has a BulletLightning component and sets its Jitter to a random
 * float between JitterMin and JitterMax. Equal bounds give a fixed jitter, and the 0 defaults give
 * no wobble.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BulletLauncherModifier_Jitter : BulletLauncherModifier
{
    public float JitterMin=0;
    public float JitterMax=0;

    public override void ModifyBullets(List<BulletScript> launchedBullets)
    {
        for (int i = 0; i < launchedBullets.Count; i++)
        {
            BulletLightning lightning = launchedBullets[i].GetComponent<BulletLightning>();

            // A component is added only when the bullet lacks one, so a bullet never ends up with
            // two.
            if (lightning == null)
            {
                lightning = launchedBullets[i].gameObject.AddComponent(typeof(BulletLightning)) as BulletLightning;
            }

            lightning.Jitter = UnityEngine.Random.Range(JitterMin, JitterMax);
        }
    }
}
