/*
 * Plays the ParticleSystem on this object before a visibility change. After WaitTime seconds the
 * effect starts, and halfway through its main duration the children are shown or hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnEffect_Particle : SpawnEffect
{
    public float WaitTime = 2;
    ParticleSystem effect;

    protected override void InitEffect()
    {
        effect = GetComponent<ParticleSystem>();
    }

    protected override IEnumerator Spawneffect()
    {
        yield return new WaitForSeconds(WaitTime);
        effect.Play();
        yield return new WaitForSeconds(effect.main.duration / 2f);
        setactive();
    }

    protected override IEnumerator DeSpawneffect()
    {
        yield return new WaitForSeconds(WaitTime);
        effect.Play();
        yield return new WaitForSeconds(effect.main.duration / 2f);
        setinactive();
    }
}
