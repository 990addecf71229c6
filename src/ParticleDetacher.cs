/*
 * Lets a particle effect outlive its parent. DetachParticles unparents the system, zeroes its
 * emission rate and bursts, and turns off looping so existing particles simply finish. FixedUpdate
 * does nothing while the object has a parent. Once detached, it counts DeathDelay down over ticks
 * with no live particles and destroys the object at zero. A looping system can trigger the detach
 * after OverrideLifetime ticks when UseLifetime is set.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleDetacher : MonoBehaviour
{
    public bool DestroyatZero;
    public bool UseLifetime;
    public ParticleSystem emit;
    public int OverrideLifetime = 100;
    public int DeathDelay = 500;
    bool MustHaveNoParent = true;

    void Start()
    {
        emit = GetComponent<ParticleSystem>();
    }
    public void DetachParticles()
    {
        if (!emit)
            return;
        emit.transform.parent = null;

        // The MinMaxCurve is a copy, so it is edited and then assigned back through the emission
        // module.
        var rateOverTimeOverride = emit.emission.rateOverTime;
        rateOverTimeOverride.constantMin = 0;
        rateOverTimeOverride.constantMax = 0;
        var emissionModule = emit.emission;
        emissionModule.rateOverTime = rateOverTimeOverride;
        emissionModule.burstCount = 0;
        DestroyatZero = true;
        var main = emit.main;
        main.loop = false;
    }

    void FixedUpdate()
    {
        if (!emit)
            return;
        if (MustHaveNoParent && transform.parent)
            return;
        if (DestroyatZero && emit.particleCount == 0)
        {
            // Only ticks with zero particles count, so 500 at the default 0.02 s fixed step is
            // about 10 seconds.
            DeathDelay--;
            if (DeathDelay <= 0)
                Destroy(gameObject);
        }
        if (emit.main.loop)
        {
            if (UseLifetime && OverrideLifetime <= 0)
            {
                DetachParticles();
            }
            OverrideLifetime--;
        }
        else
        {
            if (emit.isStopped && emit.particleCount == 0)
            {
                DetachParticles();
            }

        }
    }
}
