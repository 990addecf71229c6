/*
 * Plays a particle effect and then places active copies of every child under this object's parent,
 * instead of showing the children. A spawn waits WaitTime, plays the ParticleSystem on this
 * object, and waits half its main duration. It then hides the templates and copies them. Copies go
 * into a first-in first-out queue capped at MaximumSpawns, and the oldest is destroyed beyond
 * that. Despawning only yields once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnEffect_Instantcer : SpawnEffect
{
    public float WaitTime = 2;
    public int MaximumSpawns = 3;
    ParticleSystem effect;

    public Queue<Transform> spawnqueue;

    protected override void InitEffect()
    {
        effect = GetComponent<ParticleSystem>();
        // The children act as hidden templates; only the copies are ever shown.
        setinactive();
    }

    protected override IEnumerator Spawneffect()
    {
        yield return new WaitForSeconds(WaitTime);
        effect.Play();
        yield return new WaitForSeconds(effect.main.duration / 2f);
        setinactive();
        createinstance();
    }

    protected override IEnumerator DeSpawneffect()
    {
        yield return null;
    }

    public void createinstance()
    {
        if (spawnqueue == null)
            spawnqueue = new Queue<Transform>();

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform spawn = GameObject.Instantiate(transform.GetChild(i));

            spawn.gameObject.SetActive(true);
            spawn.transform.position = transform.GetChild(i).position;
            spawn.transform.rotation = transform.GetChild(i).rotation;
            spawn.transform.localScale = transform.GetChild(i).localScale;
            spawn.SetParent(transform.parent);
            spawnqueue.Enqueue(spawn);

            // The cap counts copies, not spawns: with MaximumSpawns 3 and one child, the fourth
            // spawn destroys the first copy.
            if (spawnqueue.Count > MaximumSpawns)
            {
                Transform deletechild = spawnqueue.Dequeue();

                // A copy already destroyed elsewhere tests false here and is simply dropped from
                // the queue.
                if (deletechild)
                    Destroy(deletechild.gameObject);
            }
        }

        currentState = false;
    }
}
