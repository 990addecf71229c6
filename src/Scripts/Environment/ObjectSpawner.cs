/*
 * Shows, hides or flips each direct child of this object. A child with a SpawnEffect is driven
 * through it; a child without one has its active flag switched directly. Start initializes every
 * child SpawnEffect so it applies its InitialState. The bulk methods walk all children, and the
 * indexed variants act on one child and report whether the index was in range. A 3D or 2D trigger
 * entry runs one action, chosen by the first set flag in the order spawn, despawn, toggle. With
 * FireOnceOnly, that entry also disables this object's own collider, and AutoDeSpawn hides
 * everything again after a delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class ObjectSpawner : MonoBehaviour
{
    public bool SpawnOnTrigger;
    public bool DeSpawnOnTrigger;
    public bool ToggleOnTrigger;

    public bool AutoDeSpawn;
    public float AutoDeSpawnTime = 5f;

    public bool FireOnceOnly = true;

    void Start()
    {
        // GetChild only reaches direct children; children without a SpawnEffect keep whatever
        // active state the scene gave them.
        for (int i = 0; i < transform.childCount; i++)
        {
            SpawnEffect child = this.transform.GetChild(i).GetComponent<SpawnEffect>();

            if (child)
                child._Initialize();
        }
    }

    public void _SpawnObjects()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = this.transform.GetChild(i);
            SpawnEffect spawner = child.GetComponent<SpawnEffect>();

            if (spawner)
            {
                spawner._Spawn();
            }
            else
            {
                if (!child.gameObject.activeSelf)
                    child.gameObject.SetActive(true);
            }
        }

        // Every bulk spawn starts its own coroutine, so two spawns 2 seconds apart with
        // AutoDeSpawnTime 5 lead to two despawns, at 5 and 7 seconds.
        if (AutoDeSpawn)
            StartCoroutine(AutoDespawn());
    }

    public bool _SpawnObject(int ChildID)
    {
        // With 3 children, IDs 0 to 2 are accepted; anything else returns false and changes
        // nothing.
        if (ChildID < 0 || ChildID >= transform.childCount)
            return false;

        Transform child = this.transform.GetChild(ChildID);
        SpawnEffect spawner = child.GetComponent<SpawnEffect>();

        if (spawner)
        {
            spawner._Spawn();
        }
        else
        {
            // An already active plain child still counts as success.
            if (child.gameObject.activeSelf)
                return true;

            child.gameObject.SetActive(true);
        }

        return true;
    }


    public IEnumerator AutoDespawn()
    {
        yield return new WaitForSeconds(AutoDeSpawnTime);
        _DeSpawnObjects();
    }

    public void _DeSpawnObjects()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = this.transform.GetChild(i);
            SpawnEffect spawner = child.GetComponent<SpawnEffect>();

            if (spawner)
            {
                spawner._DeSpawn();
            }
            else
            {
                if (child.gameObject.activeSelf)
                    child.gameObject.SetActive(false);
            }
        }
    }

    public bool _DeSpawnObject(int ChildID)
    {
        if (ChildID < 0 || ChildID >= transform.childCount)
            return false;

        Transform child = this.transform.GetChild(ChildID);
        SpawnEffect spawner = child.GetComponent<SpawnEffect>();

        if (spawner)
        {
            spawner._DeSpawn();
        }
        else
        {
            child.gameObject.SetActive(false);
        }

        return true;
    }

    public void _Toggle()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = this.transform.GetChild(i);
            SpawnEffect spawner = child.GetComponent<SpawnEffect>();

            if (spawner)
            {
                // A SpawnEffect child is flipped by its recorded currentState; a plain child is
                // flipped by its own active flag.
                if (spawner.currentState)
                {
                    spawner._DeSpawn();
                }
                else
                {
                    spawner._Spawn();
                }
            }
            else
            {
                child.gameObject.SetActive(!child.gameObject.activeSelf);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only one action runs even when several flags are set; spawning takes precedence, then
        // despawning.
        if (SpawnOnTrigger)
            _SpawnObjects();
        else if (DeSpawnOnTrigger)
            _DeSpawnObjects();
        else if (ToggleOnTrigger)
            _Toggle();

        // Unity stops sending trigger messages from a disabled collider, so this makes the trigger
        // fire once.
        if (FireOnceOnly)
            GetComponent<Collider2D>().enabled = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (SpawnOnTrigger)
            _SpawnObjects();
        else if (DeSpawnOnTrigger)
            _DeSpawnObjects();
        else if (ToggleOnTrigger)
            _Toggle();

        if (FireOnceOnly)
            GetComponent<Collider>().enabled = false;
    }
}
