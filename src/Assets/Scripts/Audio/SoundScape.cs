/*
 * Drives a set of ambient AudioSources, each described by a SoundScapeEntry with pitch and volume
 * ranges, chances and lerp speeds. Start picks initial targets and launches a loop that, every 0.1
 * s, may re-roll each entry's target pitch and volume, and uses PlayChance to decide whether to
 * start the entry or, for looping entries, stop it. FixedUpdate eases each source toward those
 * targets, with volume scaled by SoundScapeVolume. EnableSoundScape and DisableSoundScape set that
 * scale to 1 or 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SoundScapeEntry
{
    public string Identifier;
    public AudioSource AudioSource;
    public float PitchMin = 1;
    public float PitchMax = 1;
    public float VolumeMin = 1;
    public float VolumeMax = 1;
    public bool LerpPitch, LerpVolume;
    public float PitchLerpSpeed = 1, VolumeLerpSpeed = 1;
    /// <summary>
    /// Chances are compared with Random.value on each 0.1 s tick. A value of 0.5 re-rolls a target
    /// about five times a second, and 1 re-rolls it on every tick.
    /// </summary>
    public float PitchRandomizeChance = 0.5f;
    public float VolumeRandomizeChance = 0.5f;
    public float PlayChance = 1;
    public bool IsLooping;

    /// <summary>
    /// These are runtime targets, written by the roll loop and read in FixedUpdate.
    /// </summary>
    [HideInInspector]
    public float TargetPitch;
    [HideInInspector]
    public float TargetVolume;
}
public class SoundScape : MonoBehaviour
{
    public float SoundScapeVolume = 1;

    public List<SoundScapeEntry> soundScapeEntries = new List<SoundScapeEntry>();

    private void Start()
    {
        foreach (SoundScapeEntry soundScapeEntry in soundScapeEntries)
        {
            soundScapeEntry.TargetPitch = Random.Range(soundScapeEntry.PitchMin, soundScapeEntry.PitchMax);
            soundScapeEntry.TargetVolume = Random.Range(soundScapeEntry.VolumeMin, soundScapeEntry.VolumeMax);
        }
        StartCoroutine(UpdateSoundScape());
    }

    private IEnumerator UpdateSoundScape()
    {
        while (true)
        {
            foreach (var soundScapeEntry in soundScapeEntries)
            {
                if (Random.value <= soundScapeEntry.PitchRandomizeChance)
                {
                    soundScapeEntry.TargetPitch = Random.Range(soundScapeEntry.PitchMin, soundScapeEntry.PitchMax);
                }

                if (Random.value <= soundScapeEntry.VolumeRandomizeChance)
                {
                    soundScapeEntry.TargetVolume = Random.Range(soundScapeEntry.VolumeMin, soundScapeEntry.VolumeMax);
                }

                // A non-looping entry that is still playing is left alone, and one that has
                // finished is restarted once a roll succeeds. A looping entry is stopped whenever
                // the roll fails, so with PlayChance 0.9 it gets cut off about once a second.
                if (Random.value <= soundScapeEntry.PlayChance)
                {
                    // Both branches of the outer test lead to the same inner check, so the source
                    // is only started when it is idle.
                    if (!soundScapeEntry.AudioSource.isPlaying || soundScapeEntry.IsLooping)
                    {
                        if (!soundScapeEntry.AudioSource.isPlaying)
                            soundScapeEntry.AudioSource.Play();
                    }
                }
                else if (soundScapeEntry.IsLooping && soundScapeEntry.AudioSource.isPlaying)
                {
                    soundScapeEntry.AudioSource.Stop();
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    private void FixedUpdate()
    {
        foreach (var soundScapeEntry in soundScapeEntries)
        {
            if (soundScapeEntry.LerpPitch)
            {
                // Lerping by speed × fixedDeltaTime moves a fixed fraction of the remaining gap
                // each step. For example, speed 1 with 0.02 s steps closes 2% per step,
                // approaching the target without ever quite reaching it.
                soundScapeEntry.AudioSource.pitch = Mathf.Lerp(soundScapeEntry.AudioSource.pitch, soundScapeEntry.TargetPitch, soundScapeEntry.PitchLerpSpeed * Time.fixedDeltaTime);
            }

            if (soundScapeEntry.LerpVolume)
            {
                // Only entries with LerpVolume react to SoundScapeVolume. Entries without it keep
                // their volume when the scape is disabled.
                soundScapeEntry.AudioSource.volume = Mathf.Lerp(soundScapeEntry.AudioSource.volume, soundScapeEntry.TargetVolume * SoundScapeVolume, soundScapeEntry.VolumeLerpSpeed * Time.fixedDeltaTime);
            }
        }
    }

    public void EnableSoundScape()
    {
        SoundScapeVolume = 1;
    }

    public void DisableSoundScape()
    {
        // Only the multiplier changes. The play loop keeps running, and sources fade toward
        // silence rather than stopping.
        SoundScapeVolume = 0;
    }
}
