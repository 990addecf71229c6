/*
 * Plays inspector events one after another in a coroutine, waiting each entry's delay after firing
 * it. The sequence can be paused, resumed, aborted or locked, and can start itself on enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


[System.Serializable]
public class TimedEvent
{
    public UnityEvent Event;
    public float TImeUntilNextEvent;
}

public class EventSequence : MonoBehaviour
{
    public bool IsRunning { get; private set; }
    public bool Locked;
    public bool PlayOnEnable;
    public TimedEvent[] TimedEvents;
    public UnityEvent[] AbortEvents;
    bool Paused;

    Coroutine runningSequence;

    public void _Startsequence()
    {
        if (!Locked)
        {
            // Starting while already running launches a second coroutine; runningSequence keeps
            // only the latest one.
            runningSequence = StartCoroutine(sequence());
        }
    }

    public void _PauseSequence()
    {
        Paused = true;
    }

    public void _ResumeSequence()
    {
        Paused = false;
    }

    public void _Abortsequence()
    {
        if (!Locked)
        {
            IsRunning = false;
            StopAllCoroutines(); // each run started, not only the last
            runningSequence = null;
            for (int i = 0; i < AbortEvents.Length; i++)
            {
                AbortEvents[i].Invoke();
            }
        }
    }

    private void OnDestroy()
    {
        IsRunning = false;
        if (runningSequence != null) StopCoroutine(runningSequence);
        runningSequence = null;
    }

    IEnumerator sequence()
    {
        IsRunning = true;
        for (int i = 0; i < TimedEvents.Length; i++)
        {
            TimedEvents[i].Event.Invoke();
            // Pause is only checked after an event fires, so pausing during a delay takes effect
            // after the next event has fired.
            while (Paused)
            {
                yield return new WaitForFixedUpdate();
            }
            yield return new WaitForSeconds(TimedEvents[i].TImeUntilNextEvent);

        }
        // Only reached after the last delay; abort and destroy clear IsRunning themselves.
        IsRunning = false;
        yield return null;
    }

    public void IsLocked(bool locked)
    {
        Locked = locked;
    }
    public void _DestroyItself()
    {
        Destroy(gameObject);
    }

    private void OnEnable()
    {
        if (PlayOnEnable) _Startsequence();
    }
}
