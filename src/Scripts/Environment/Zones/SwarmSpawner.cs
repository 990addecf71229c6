/*
 * A trigger zone that, on entry, runs every SpawnModule below it one after another, with a random
 * pause after each. IsSpawning blocks a second run while one is still in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwarmSpawner : TriggerZone
{
    public float TimeBetweenSpawnsMin = 1f;
    public float TimeBetweenSpawnsMax = 1f;
    public bool IsSpawning = false;

    protected override void ZoneEnter(GameObject other)
    {
        Debug.Log("Start Spawning");

        if (!IsSpawning)
            StartCoroutine(spawnsystem());
    }

    IEnumerator spawnsystem()
    {
        IsSpawning = true;

        SpawnModule[] spawners = this.GetComponentsInChildren<SpawnModule>();

        for (int i = 0; i < spawners.Length; i++)
        {
            // Yielding an IEnumerator runs it as a nested coroutine, so the next module starts
            // only after this one has visited all its points.
            yield return spawners[i].SpawnObjects(transform);
            yield return new WaitForSeconds(Random.Range(TimeBetweenSpawnsMin, TimeBetweenSpawnsMax));
        }

        yield return new WaitForFixedUpdate();

        IsSpawning = false;
    }
}
