/*
 * Plays this object's AudioSource clip at a randomized pitch, either on its own source or by
 * copying clip, pitch and volume onto a random shared source from AudioManagement. Play keeps the
 * current pitch, while _PlayPitched draws a new one first. Both go through canPlayAudio, which can
 * refuse playback during a cooldown or while a sound is still playing. _PlayRandomSequence fires
 * the clip repeatedly on shared sources for a given time at a random rate, and it restarts any
 * sequence already running.
 */
using Sollevik.Core.SollevikAttributes;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class RandomPitch : MonoBehaviour
{
    private AudioSource audio;
    /// <summary>
    /// Looks up the AudioSource on first use and caches it. Unity's null check also makes it look
    /// again if the cached component was destroyed.
    /// </summary>
    public AudioSource Audio
    {
        get
        {
            if (!audio)
            {
                audio = GetComponent<AudioSource>();
            }
            return audio;
        }
    }

    public Vector2 PitchMinMax = new Vector2(0.9f, 1.1f);
    /// <summary>
    /// UseSoundSystem sends playback to the shared sources. WaitUntilFinished refuses a new play
    /// while either this source or the last shared one used is still playing.
    /// </summary>
    public bool UseSoundSystem, WaitUntilFinished;
    public bool UseCooldown;
    /// <summary>
    /// This is a rate for the sequence, so (2,2) fires one sound every 0.5 s.
    /// </summary>
    public Vector2 SoundsPerSecondMinMax = new Vector2(2, 2);
    public float Cooldown;

    [Button("Test Sound Sequence")]
    public bool _DebugSequence;

    private Coroutine playSequenceCoroutine;
    private AudioSource current;
    private float currentCooldown;


    /// <summary>
    /// Gizmo drawing runs while the object is selected, so ticking _DebugSequence in play mode
    /// triggers one 3-second test sequence and clears the flag.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (Application.isPlaying && _DebugSequence)
        {
            _DebugSequence = false;
            _PlayRandomSequence(3);
        }
    }

    private void Awake()
    {
        // Each instance starts with its own random pitch, which Play reuses until _RandomizePitch
        // runs again.
        _RandomizePitch();
    }

    public void _RandomizePitch()
    {
        _Pitch = Random.Range(PitchMinMax.x, PitchMinMax.y);
    }

    public float _Pitch
    {
        get
        {
            return Audio.pitch;
        }
        set
        {
            Audio.pitch = value;
        }
    }

    public void Play()
    {
        if (!canPlayAudio())
            return;

        if (UseSoundSystem)
        {
            // current is remembered so that Stop and WaitUntilFinished can reach this shared
            // source later. Any other caller drawing the same shared source overwrites its clip
            // and settings.
            current = AudioManagement.GetRandomSoundElement();
            current.clip = Audio.clip;
            current.pitch = Audio.pitch;
            current.volume = Audio.volume;
            current.Play();
        }
        else
        {
            Audio.Play();
        }
    }

    public void _PlayPitched()
    {
        if (!canPlayAudio())
            return;

        // The only difference from Play is that a new pitch is drawn before playing.
        _RandomizePitch();

        if (UseSoundSystem)
        {
            current = AudioManagement.GetRandomSoundElement();
            current.clip = Audio.clip;
            current.pitch = Audio.pitch;
            current.volume = Audio.volume;
            current.Play();
        }
        else
        {
            Audio.Play();
        }
    }

    public void _PlayRandomSequence(float duration)
    {
        if (playSequenceCoroutine != null)
        {
            StopCoroutine(playSequenceCoroutine);
        }

        playSequenceCoroutine = StartCoroutine(PlayRandomSequenceCoroutine(duration));
    }

    public void Stop()
    {
        Audio.Stop();
        if (current)
            current.Stop(); // the sound system's source that played it

        if (playSequenceCoroutine != null)
        {
            StopCoroutine(playSequenceCoroutine);
        }
    }

    /// <summary>
    /// Returns false while the cooldown from the last accepted play is running or, with
    /// WaitUntilFinished, while a sound is still playing. The cooldown restarts only when a play is
    /// accepted, so refused calls do not extend it. For example, with Cooldown 0.5 and a play at
    /// time 2, calls are refused until time 2.5.
    /// </summary>
    private bool canPlayAudio()
    {
        if (UseCooldown)
        {
            if (currentCooldown > Time.time)
                return false;
        }

        if (WaitUntilFinished)
        {
            if (current && current.isPlaying)
                return false;

            if (Audio.isPlaying)
                return false;
        }
        if (UseCooldown)
            currentCooldown = Time.time + Cooldown;
        return true;
    }

    /// <summary>
    /// Sequence sounds skip canPlayAudio and UseSoundSystem and always use shared sources.
    /// </summary>
    private IEnumerator PlayRandomSequenceCoroutine(float duration)
    {
        float elapsed = 0f;

        while (elapsed < duration)
        {
            _RandomizePitch();

            AudioSource soundElement = AudioManagement.GetRandomSoundElement();
            soundElement.clip = Audio.clip;
            soundElement.pitch = Audio.pitch;
            soundElement.volume = Audio.volume;
            soundElement.Play();

            // The rate is inverted to get the wait. For example, 2 to 4 sounds per second gives
            // waits of 0.25 to 0.5 s.
            float interval = 1f / Random.Range(SoundsPerSecondMinMax.x, SoundsPerSecondMinMax.y);

            yield return new WaitForSeconds(interval);

            // Elapsed time counts the planned waits rather than real time, so the last sound
            // starts before the duration is reached.
            elapsed += interval;
        }

        // This is cleared so a later call does not try to stop a finished coroutine.
        playSequenceCoroutine = null;
    }
}
