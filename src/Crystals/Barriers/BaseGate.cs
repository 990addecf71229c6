/*
 * Drives a gate through an opening value from 0 to 1. Open and Close set the target State, fire
 * the UnityEvents and start the gate's audio. FixedUpdate steps CurrentState toward State and
 * calls StateUpdate, so a subclass can move its objects to match. StopMoving runs in the step
 * where CurrentState arrives, and StateChange runs after each real change of State. Update counts
 * timeLeft down and flips the gate back when the matching duration is positive, so a gate can
 * close itself after OpenDuration or reopen after CloseDuration.
 */
using Sollevik.Core.UniqueID;
using System;
using UnityEngine;
using UnityEngine.Events;



public class BaseGate : MonoBehaviour
{
    public UniqueId ID;

    [Header("0 = Closed, 1 = Open")]
    [Range(0, 1)]
    public float State;

    [Range(0, 1)]
    public float CurrentState;

    [Range(0, 1)]
    public float changespeed;

    [Header("Time it would stay open")]
    public float OpenDuration;
    public float CloseDuration;

    public bool Permanent;

    public UnityEvent OnOpen;
    public UnityEvent OnClose;



    public GateAudio gateAudio;

    /// <summary>
    /// One countdown serves both directions: Open loads it with OpenDuration and Close loads it
    /// with CloseDuration.
    /// </summary>
    private float timeLeft;

    void Update()
    {
        if (State == 1 && OpenDuration > 0)
        {
            timeLeft -= Time.deltaTime;

            if (timeLeft <= 0f)
            {
                Close();
            }
        }

        if (State == 0 && CloseDuration > 0)
        {
            timeLeft -= Time.deltaTime;

            if (timeLeft <= 0f)
            {
                Open();
            }
        }
    }

    void FixedUpdate()
    {
        if (CurrentState < State)
        {
            CurrentState += changespeed;

            // Moves CurrentState onto the target once another step would overshoot it. With
            // changespeed 0.3 going from 0 to 1, the values are 0.3, then 0.6, then 0.9, which is
            // raised to the target in that same third step.
            if (CurrentState + changespeed > State)
            {
                CurrentState += (State - CurrentState);
            }

            if (CurrentState >= State)
            {
                gateAudio.StopSound(gateAudio.MovingSound);

                gateAudio.PlaySound(gateAudio.EndSound);
                gateAudio.StopSound(gateAudio.BeginSound);

                StopMoving();
            }
        }

        if (CurrentState > State)
        {
            CurrentState -= changespeed;

            if (CurrentState - changespeed < State)
            {
                CurrentState -= (CurrentState - State);
            }

            if (CurrentState <= State)
            {
                gateAudio.StopSound(gateAudio.MovingSound);

                gateAudio.PlaySound(gateAudio.EndSound);
                gateAudio.StopSound(gateAudio.BeginSound);

                StopMoving();
            }
        }


        if (CurrentState == State)
        {
            gateAudio.StopSound(gateAudio.MovingSound);
        }

        StateUpdate();
    }

    public virtual void StateUpdate()
    {
      
    }

    public virtual void StateChange()
    { 
    }

    public virtual void StopMoving()
    { 
     
    }

    public void Open()
    {
        // Sounds start only when State is exactly 0, so a State left at a value in between opens
        // the gate without them.
        if(State == 0)
        {
            gateAudio.PlaySound(gateAudio.MovingSound);
            gateAudio.PlaySound(gateAudio.BeginSound);
        }

        if (State == 1)
            return;

        State = 1;

        timeLeft = OpenDuration;


        OnOpen.Invoke();


        StateChange();
    }

    public void Close()
    {
        if (State == 1)
        {
            gateAudio.PlaySound(gateAudio.MovingSound);
            gateAudio.PlaySound(gateAudio.BeginSound);
        }
        if (State == 0)
            return;

        timeLeft = CloseDuration;

        State = 0;

        OnClose.Invoke();
        StateChange();
    }
}
[System.Serializable]
public class GateAudio
{
    public void PlaySound(AudioSource sound)
    {
        if (!sound)
        {
            return;
        }

        sound.pitch = UnityEngine.Random.Range(Pitch_MinMax.x, Pitch_MinMax.y);

        sound.Play();
    }

    public void StopSound(AudioSource sound)
    {
        if (!sound)
        {
            return;
        }

        sound.pitch = UnityEngine.Random.Range(Pitch_MinMax.x, Pitch_MinMax.y);

        sound.Stop();
    }

    public Vector2 Pitch_MinMax = new Vector2(1, 1);

    public AudioSource BeginSound;
    public AudioSource MovingSound;
    public AudioSource EndSound;


}
