/*
 * Base for an object whose direct children appear or disappear together through a timed effect,
 * with the result tracked in currentState. _Initialize applies InitialState to the children and
 * calls InitEffect. _Spawn and _DeSpawn start the matching effect coroutine only when the state
 * would change. With LimitChanges they also need AllowedChanges above zero. Subclasses override
 * the three virtual hooks; the default effects wait one second and then call setactive or
 * setinactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnEffect : MonoBehaviour
{
    public bool InitialState;
    public bool LimitChanges;
    public int AllowedChanges = 1;

    [HideInInspector]
    public bool currentState;

    public void _Initialize()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(InitialState);
        }

        // The object itself is activated because StartCoroutine, used later by _Spawn and
        // _DeSpawn, fails on an inactive GameObject.
        gameObject.SetActive(true);
        currentState = InitialState;
        InitEffect();
    }

    public void _Spawn()
    {
        if (LimitChanges && AllowedChanges <= 0)
            return;

        if (currentState)
            return;

        StartCoroutine(Spawneffect());

        // The budget is spent when an effect starts, not when it ends. With AllowedChanges 1, one
        // spawn uses it and a later despawn is refused.
        if (LimitChanges)
            AllowedChanges--;
    }

    public void _DeSpawn()
    {
        if (LimitChanges && AllowedChanges <= 0)
            return;

        if (!currentState)
            return;

        StartCoroutine(DeSpawneffect());

        if (LimitChanges)
            AllowedChanges--;
    }

    public void setactive()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
        
        // Subclass effects call these two helpers at the moment the visual change should land;
        // they are the only places currentState changes in this class.
        currentState = true;
    }

    public void setinactive()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }

        currentState = false;
    }

    protected virtual void InitEffect() { }
    protected virtual IEnumerator Spawneffect()
    {
        yield return new WaitForSeconds(1);
        setactive();
    }

    protected virtual IEnumerator DeSpawneffect() {
        yield return new WaitForSeconds(1);
        setinactive();
    }
}
