/*
 * Holds candidate objects and, when SpawnObjects runs, visits each SpawnPoint below it in
 * hierarchy order. At every point that reports itself valid it spawns a randomly picked candidate,
 * then waits a random interval before the next point. Start deactivates every candidate so they
 * sit in the scene only as templates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnModule : MonoBehaviour
{
    public List<GameobjectData> ObjectsToSpawn = new List<GameobjectData>();
    public float TimeBetweenSpawnsMin = 1f;
    public float TimeBetweenSpawnsMax = 1f;

    void Start()
    {
        for (int i = 0; i < ObjectsToSpawn.Count; i++)
        {
            ObjectsToSpawn[i].gameObject.SetActive(false);
        }
    }

    public virtual IEnumerator SpawnObjects(Transform spawner)
    {
        if (ObjectsToSpawn.Count > 0)
        {
            SpawnPoint[] spawners = this.GetComponentsInChildren<SpawnPoint>();

            for (int i = 0; i < spawners.Length; i++)
            {
                if (spawners[i].IsValid())
                    spawners[i].SpawnObject(ObjectsToSpawn[Random.Range(0, ObjectsToSpawn.Count)].gameObject);

                // The pause follows every point, valid or not; the float overload includes both
                // ends, so equal min and max give a fixed wait.
                yield return new WaitForSeconds(Random.Range(TimeBetweenSpawnsMin, TimeBetweenSpawnsMax));
            }
        }

        yield return new WaitForFixedUpdate();
    }
}
