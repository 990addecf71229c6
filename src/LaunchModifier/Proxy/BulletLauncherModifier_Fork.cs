/*
 * Gives every launched bullet its own BulletForking, configured from these fields, so fork counts
 * and depth are tracked per bullet. Setting _ForkBehavior replaces any behavior assigned earlier,
 * such as the trail modifier's, so of the two only whichever runs later is kept. Child forks
 * receive these settings through BulletForking's copy constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BulletLauncherModifier_Fork : BulletLauncherModifier
{
    public AnimationCurve Probability;
    public Vector3 ForkAngle_Min = new Vector3(0, 0, -45);
    public Vector3 ForkAngle_Max = new Vector3(0, 0, 45);
    public ForkParameters ForkParameters;
    public int ForkRecursions = 1;
    public int MaxForks = 3;
    public float ProbabilityMultiplier = 1;
    public bool ForkOnDeath;
    public BulletScript BulletTemplate;


    public override void ModifyBullets(List<BulletScript> launchedBullets)
    {
        for (int i = 0; i < launchedBullets.Count; i++)
        {
            BulletScript bullet = launchedBullets[i];
            BulletForking behavior = new BulletForking();
            behavior.ForkAngle_Min = ForkAngle_Min;
            behavior.ForkAngle_Max = ForkAngle_Max;
            behavior.ForkRecursions = ForkRecursions;
            behavior.MaxForks = MaxForks;
            behavior.ForkParameter = ForkParameters;
            behavior.ProbabilityMultiplier = ProbabilityMultiplier;
            behavior.Probability = Probability;
            behavior.ForkOnDeath = ForkOnDeath;
            behavior.BulletTemplate = BulletTemplate;
            bullet._ForkBehavior = behavior;
        }
    }
}
