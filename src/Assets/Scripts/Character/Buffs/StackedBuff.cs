/*
 * Collects stacks on a target and applies BuffToApply once RequiredStacks is reached, capping the
 * count there. AddStacks uses the sign of the amount to control decay and the ApplyEffect
 * particles: positive amounts pause decay and play the effect, while zero or negative amounts
 * resume decay. FixedUpdate drains stacks at DecayRatePerSecond and scales emission by how full
 * the stack is.
 */
using Sollevik.Core.SollevikAttributes;
using UnityEngine;

public class StackedBuff : MonoBehaviour
{
    public GameobjectData Target;
    public BasicBuff BuffToApply;

    [ReadonlyText]
    public float Stacks;
    public float RequiredStacks = 10;
    public float DecayRatePerSecond = 1;
    public ParticleSystem ApplyEffect;
    public float EmissionMultiplier;

    bool StacksApplied;

    public void AddStacks(float amount)
    {
        Stacks += amount;

        // Every call at the threshold applies the buff again, which refreshes an existing instance
        // through ApplyInstancedBuff. Stacks then stay pinned at the maximum.
        if(Stacks >= RequiredStacks)
        {
            BuffToApply.ApplyInstancedBuff(Target);
            Stacks = RequiredStacks;
        }

        if(amount > 0)
        {
            StacksApplied = true;
            ApplyEffect.Play();
        }
        else
        {
            StacksApplied = false;
            ApplyEffect.Stop();
        }
    }

    private void FixedUpdate()
    {
        if (Stacks > 0)
        {
            if (!StacksApplied)
            {
                // The last step can take Stacks below zero, after which this block stops running.
                Stacks -= DecayRatePerSecond * Time.fixedDeltaTime;
            }
            var emission = ApplyEffect.emission;
            // Emission follows the fill level, e.g. 5 of 10 stacks with multiplier 20 gives a rate
            // of 10. Once Stacks is no longer positive the last rate is left as it was.
            emission.rateOverTimeMultiplier = (Stacks / RequiredStacks) * EmissionMultiplier;
        }
    }
}
