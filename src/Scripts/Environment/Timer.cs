/*
 * Raises OnTime repeatedly at random intervals between MinTime and MaxTime. Each time it passes
 * ToggleState and then flips it, so listeners see true and false alternately. The loop starts on
 * enable and stops on disable. With MustBeColliding, a tick is skipped unless a 2D trigger stay
 * has been reported. Subclasses add work through TimedEvent, which runs just before the event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class UnityBoolEvent : UnityEvent<bool>
{
}

public class Timer : MonoBehaviour
{
    public float MinTime = 0;
    public float MaxTime = 0;
    public bool ToggleState = false;
    public bool MustBeColliding = false;

    public UnityBoolEvent OnTime;

    public bool somethingCollides;

    Coroutine timerRoutine;

    void OnEnable()
    {
        timerRoutine = StartCoroutine(RunTimer());
    }

    public IEnumerator RunTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(MinTime, MaxTime));

            // A skipped tick waits one physics step and then a fresh full random interval; it does
            // not retry sooner.
            if (MustBeColliding && !somethingCollides)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                TimedEvent();
                OnTime.Invoke(ToggleState);
                ToggleState = !ToggleState;
            }
        }
    }

    public virtual void TimedEvent()
    {
    }

    void OnDisable()
    {
        if (timerRoutine != null)
            StopCoroutine(timerRoutine);

        timerRoutine = null;
    }

    void OnTriggerStay2D(Collider2D other)
    {
        somethingCollides = true;
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // One collider leaving clears the flag even if others are still inside, until their next
        // stay message sets it again.
        somethingCollides = false;
    }
}
