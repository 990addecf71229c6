/*
 * Randomly splits a bullet into forks while it flies and, optionally, when it dies. Each fork is
 * launched from the template or the source bullet, scaled by ForkParameter and turned by a random
 * angle. Each fork gets a child BulletForking one level deeper, so forking continues until the
 * depth reaches ForkRecursions. MaxForks limits forks per bullet, not across the whole tree.
 */
using UnityEngine;


public class BulletForking : IBulletBehavior
{

    public int ForkRecursions = 2;
    public Vector3 ForkAngle_Min;
    public Vector3 ForkAngle_Max;
    public int MaxForks = 3;
    public ForkParameters ForkParameter;
    public AnimationCurve Probability;

    public float ProbabilityMultiplier = 1;
    public bool ForkOnDeath;
    public BulletScript BulletTemplate;

    private int currentforks;
    /// <summary>
    /// The initializer is always overwritten by a constructor: 0 for a root bullet, or the parent's
    /// depth plus one.
    /// </summary>
    private int currentforkRecursions=2;
    private float frames;

    public BulletForking()
    {
        currentforkRecursions = 0;
        currentforks = 0;
        frames = 0;
    }

    public BulletForking(BulletForking parent)
    {
        ForkAngle_Min = parent.ForkAngle_Min;
        ForkAngle_Max = parent.ForkAngle_Max;
        ForkRecursions = parent.ForkRecursions;
        MaxForks = parent.MaxForks;
        ForkParameter = parent.ForkParameter;
        Probability = parent.Probability;
        ProbabilityMultiplier = parent.ProbabilityMultiplier;
        ForkOnDeath = parent.ForkOnDeath;
        BulletTemplate = parent.BulletTemplate;

        currentforkRecursions = parent.currentforkRecursions + 1;
        currentforks = 0;
        // With ForkRecursions 1, a root at depth 0 may fork, but its children at depth 1 never do.
        frames = 0;
    }

    public void ProcessBehavior(BulletScript bullet)
    {
        if (currentforkRecursions >= ForkRecursions)
            return;
        
        if (currentforks >= MaxForks)
            return;
        
        // Without a curve, no mid-flight forks happen and frames stops advancing.
        if (Probability != null)
        {
            // The curve's x axis advances by 1 every 60 calls. A curve value of 0.05 with
            // multiplier 2 gives each call a 10% chance to fork.
            if (UnityEngine.Random.value < Probability.Evaluate(frames / 60) * ProbabilityMultiplier)
            {
                Fork(bullet);
                currentforks++;
            }
            frames++;
        }
    }

    private void Fork(BulletScript sourceBullet)
    {
        BulletScript template = sourceBullet;
        if (BulletTemplate != null)
        {
            template = BulletTemplate;
        }

        BulletScript Fork = sourceBullet._LaunchBullet(Vector3.zero, template);
        Fork.Power = sourceBullet.Power * ForkParameter.ForkPowerScale;
        Fork.moveSpeed *= ForkParameter.ForkSpeedScale;
        Fork.angularSpeed *= ForkParameter.ForkAngularSpeedScale;
        Fork.Lifetime *= ForkParameter.ForkLifetimeScale;
        Fork.currentLifetime = Fork.Lifetime;
        Fork._ObjectData.Health = Fork.Health * ForkParameter.ForkLifeScale;
        Fork._ObjectData.MaxHealth = Fork.Health * ForkParameter.ForkLifeScale;

        Fork.Owner = sourceBullet.Owner;
        Fork.Origin = sourceBullet.Origin;

        // Rotate works in local space, so the random angle is added to the fork's current
        // rotation.
        Fork.transform.Rotate(new Vector3(UnityEngine.Random.Range(ForkAngle_Min.x, ForkAngle_Max.x), UnityEngine.Random.Range(ForkAngle_Min.y, ForkAngle_Max.y), UnityEngine.Random.Range(ForkAngle_Min.z, ForkAngle_Max.z)));

        Fork._ForkBehavior = new BulletForking(this);
    }

    public void OnBulletDisableBehavior(BulletScript bullet)
    {
        if (currentforkRecursions >= ForkRecursions)
            return;

        if (currentforks >= MaxForks)
            return;

        // Only a bullet disabled with no health left uses up its remaining fork budget; with
        // MaxForks 3 and one fork already made in flight, two forks spawn here.
        if (ForkOnDeath && bullet._ObjectData.Health <= 0)
        {
            for (int i = currentforks; i < MaxForks; i++)
            {
                Fork(bullet);
                currentforks++;
            }
        }
    }
}
