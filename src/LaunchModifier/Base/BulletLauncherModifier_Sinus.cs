/*
 * Makes sure each launched bullet has a BulletSinus component, adding one only when absent. It
 * then copies Amplitude and Frequency onto it, replacing earlier values; the 0 defaults leave both
 * at zero.
 */
using Sollevik.Utility.Curves;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BulletLauncherModifier_Sinus : BulletLauncherModifier
{
    public float Amplitude = 0;
    public float Frequency = 0;

    public override void ModifyBullets(List<BulletScript> launchedBullets)
    {
        for (int i = 0; i < launchedBullets.Count; i++)
        {
            BulletSinus sinus = launchedBullets[i].GetComponent<BulletSinus>();

            if(sinus==null)
            {
                sinus = launchedBullets[i].gameObject.AddComponent(typeof(BulletSinus)) as BulletSinus;
            }

            sinus.Amplitude = Amplitude;
            sinus.Frequency = Frequency;
        }
    }
}
