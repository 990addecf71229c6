/*
 * Registers itself as the game's audio manager and collects every AudioSource under it into a
 * static list, which other scripts index by AudioElementEntry or pick from at random. Muting works
 * on a single mixer parameter, "Technical", in decibels. The instant calls set it to -80 or 0. The
 * smooth variants run a one-second coroutine that lerps from the current value to the target, and
 * they cancel any fade already running so two fades never fight over the parameter.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.Collections;

public class AudioManagement : MonoBehaviour
{
    public AudioMixer Mixer;

    /// <summary>
    /// This is null until an instance's Awake runs, so the static getters need an awakened
    /// AudioManagement first.
    /// </summary>
    public static List<AudioSource> SoundElements;

    private Coroutine volumeCoroutine;
    private const float fadeDuration = 1f;
    private const float minVolumeDb = -80f;
    private const float maxVolumeDb = 0f;

    private void Awake()
    {
        GamePlayStatics.AudioManager = this;
        SoundElements = new List<AudioSource>(GetComponentsInChildren<AudioSource>());
    }

    public static AudioSource GetSoundElement(AudioElementEntry entry)
    {
        // The enum value is used directly as the list index, so the enum order must match the
        // hierarchy order of the child AudioSources.
        return SoundElements[(int)entry];
    }

    public static AudioSource GetRandomSoundElement()
    {
        return SoundElements[Random.Range(0, SoundElements.Count)];
    }

    public void MuteAudio()
    {
        Mixer.SetFloat("Technical", minVolumeDb);
    }

    public void Unmute()
    {
        Mixer.SetFloat("Technical", maxVolumeDb);
    }

    public void MuteSmooth()
    {
        if (volumeCoroutine != null)
            StopCoroutine(volumeCoroutine);

        volumeCoroutine = StartCoroutine(FadeAudio(minVolumeDb, fadeDuration));
    }

    public void UnmuteSmooth()
    {
        if (volumeCoroutine != null)
            StopCoroutine(volumeCoroutine);

        volumeCoroutine = StartCoroutine(FadeAudio(maxVolumeDb, fadeDuration));
    }

    private IEnumerator FadeAudio(float targetVolumeDb, float duration)
    {
        // The start value is read only once, so the fade is a straight line from wherever the
        // parameter stood. For example, fading from 0 dB to -80 dB over 1 s gives -40 dB half a
        // second in.
        Mixer.GetFloat("Technical", out float currentVolumeDb);

        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / duration);
            float newVolumeDb = Mathf.Lerp(currentVolumeDb, targetVolumeDb, t);
            Mixer.SetFloat("Technical", newVolumeDb);
            yield return null;
        }

        // This also covers a duration of zero or less, where the loop body never runs.
        Mixer.SetFloat("Technical", targetVolumeDb);
    }
}
