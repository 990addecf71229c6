/*
 * Fades the sprites under this object in or out by stepping their alpha by FadeSpeed once per
 * physics step. Spawning zeroes the alpha, shows the children, then raises alpha until the first
 * renderer reaches 1. Despawning forces the alpha to 1, lowers it until the first renderer reaches
 * 0, then hides the children.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnEffect_Fade : SpawnEffect
{
    /// <summary>
    /// At the default 0.01 a full fade takes about 100 physics steps, which is 2 seconds at Unity's
    /// default 0.02 s fixed timestep.
    /// </summary>
    [Range(0.001f, 1)]
    public float FadeSpeed = 0.01f;
    public SpriteRenderer[] renderers;

    protected override void InitEffect()
    {
        // Passing true includes inactive children, which matters because _Initialize may already
        // have hidden them.
        renderers = this.GetComponentsInChildren<SpriteRenderer>(true);
    }

    protected override IEnumerator Spawneffect()
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            Color t = renderers[i].color;
            t.a = 0;
            renderers[i].color = t;
        }

        setactive();

        while (true)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                Color t = renderers[i].color;
                t.a += FadeSpeed;
                renderers[i].color = t;
            }

            // Only renderers[0] is tested, since all renderers step together from the same start
            // value; an empty array ends after one pass.
            if (renderers.Length == 0 || renderers[0].color.a >= 1)
                break;

            yield return new WaitForFixedUpdate();
        }
    }

    protected override IEnumerator DeSpawneffect()
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            Color t = renderers[i].color;
            t.a = 1;
            renderers[i].color = t;
        }

        while (true)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                Color t = renderers[i].color;
                t.a -= FadeSpeed;
                renderers[i].color = t;
            }

            if (renderers.Length == 0 || renderers[0].color.a <= 0)
                break;

            yield return new WaitForFixedUpdate();
        }

        setinactive();
    }
}
