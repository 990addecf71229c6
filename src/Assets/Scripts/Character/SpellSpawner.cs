/*
 * Spawns randomly chosen prefabs at SpawnPoint children, either all at once with _SpawnInstant or
 * over time in a coroutine with _StartSpawning. The number of cycles comes from
 * Random.Range(SpawnCountMin, SpawnCountMax). In All mode each cycle goes through every valid
 * spawn point. In Random mode each cycle picks random points, and invalid picks are skipped rather
 * than redrawn. The coroutine waits a random time between spawns: after each point in All mode,
 * and after each cycle in Random mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpellSpawner : MonoBehaviour
{
    public enum SpawnMode { All, Random }

    public List<GameObject> ObjectsToSpawn = new List<GameObject>();
    public int SpawnCountMin;
    public int SpawnCountMax;
    public Vector2Int SpawnsPerCycleMinMax = Vector2Int.one;
    public float TimeBetweenSpawnsMin = 1, TimeBetweenSpawnsMax = 1;
    public SpawnMode SpawnModeType;

    public void _StartSpawning()
    {
        StartCoroutine(SpawnObjects(transform));
    }

    public void _SpawnInstant()
    {
        if (ObjectsToSpawn.Count > 0)
        {
            SpawnPoint[] spawners = GetComponentsInChildren<SpawnPoint>();
            // The integer Random.Range excludes the maximum, so min 2 and max 5 gives 2, 3 or 4
            // cycles. Equal min and max give exactly min.
            int spawns = Random.Range(SpawnCountMin, SpawnCountMax);

            switch (SpawnModeType)
            {
                case SpawnMode.All:
                    {
                        // With 3 cycles and 4 valid points, 12 objects spawn, each prefab drawn
                        // anew.
                        for (int x = 0; x < spawns; x++)
                        {
                            for (int i = 0; i < spawners.Length; i++)
                            {
                                if (spawners[i].IsValid())
                                    spawners[i].SpawnObject(ObjectsToSpawn[Random.Range(0, ObjectsToSpawn.Count)].gameObject);
                            }
                        }
                        break;
                    }
                case SpawnMode.Random:
                    // The per-cycle count is also an exclusive integer range, so the default (1,1)
                    // spawns one object per cycle. The same point can be picked more than once.
                    for (int x = 0; x < spawns; x++)
                        for (int i = Random.Range(SpawnsPerCycleMinMax.x, SpawnsPerCycleMinMax.y); i > 0; i--)
                        {
                            // At least one SpawnPoint child is needed here.
                            SpawnPoint spawnpoint = spawners[Random.Range(0, spawners.Length)];
                            if (spawnpoint.IsValid())
                                spawnpoint.SpawnObject(ObjectsToSpawn[Random.Range(0, ObjectsToSpawn.Count)].gameObject);
                        }
                    break;
            }


        }
    }

    /// <summary>
    /// This stops the spawning coroutine along with every other coroutine on this component.
    /// </summary>
    public void _StopSpawning()
    {
        StopAllCoroutines();
    }

    public virtual IEnumerator SpawnObjects(Transform spawner)
    {
        if (ObjectsToSpawn.Count > 0)
        {
            SpawnPoint[] spawners = GetComponentsInChildren<SpawnPoint>();
            int spawns = Random.Range(SpawnCountMin, SpawnCountMax);

            switch (SpawnModeType)
            {
                case SpawnMode.All:
                    {
                        for (int x = 0; x < spawns; x++)
                        {
                            for (int i = 0; i < spawners.Length; i++)
                            {
                                if (spawners[i].IsValid())
                                    spawners[i].SpawnObject(ObjectsToSpawn[Random.Range(0, ObjectsToSpawn.Count)].gameObject);
                                // In All mode the wait follows every point, valid or not, so a
                                // cycle over 4 points includes four waits.
                                yield return new WaitForSeconds(Random.Range(TimeBetweenSpawnsMin, TimeBetweenSpawnsMax));
                            }
                        }
                        break;
                    }
                case SpawnMode.Random:
                    {
                        for (int x = 0; x < spawns; x++)
                        {
                            int toSpawnThatCycle = Random.Range(SpawnsPerCycleMinMax.x, SpawnsPerCycleMinMax.y);
                            for (int i = 0; i < toSpawnThatCycle; i++)
                            {
                                SpawnPoint spawnpoint = spawners[Random.Range(0, spawners.Length)];
                                if (spawnpoint.IsValid())
                                    spawnpoint.SpawnObject(ObjectsToSpawn[Random.Range(0, ObjectsToSpawn.Count)].gameObject);
                            }
                            // In Random mode the whole cycle spawns in one frame and the wait
                            // comes afterwards.
                            yield return new WaitForSeconds(Random.Range(TimeBetweenSpawnsMin, TimeBetweenSpawnsMax));
                        }
                        break;
                    }
            }


        }
        // Ends one physics step after the last spawn, or straight away if the prefab list is
        // empty.
        yield return new WaitForFixedUpdate();
    }
}
