/*
 * Plays randomly chosen child music tracks one after another. StartPlaying stops everything and
 * launches a loop that plays a random AudioSource, checks once a second until it ends, stops it,
 * and waits a second before the next pick. The same track can be chosen twice in a row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class RandomMusic : MonoBehaviour
{
    public List<AudioSource> MusicTracks;

    private void Start()
    {
        // This replaces whatever list was assigned in the Inspector with the child AudioSources.
        MusicTracks = new List<AudioSource>(GetComponentsInChildren<AudioSource>());
    }

    public void StartPlaying()
    {
        StopPlaying();
        StartCoroutine(audioplaying());
    }

    public void StopPlaying()
    {
        for (int i = 0; i < MusicTracks.Count; i++)
        {
            MusicTracks[i].Stop();
        }
        // This also ends the playback loop, along with any other coroutine on this component.
        StopAllCoroutines();
    }

    public IEnumerator audioplaying()
    {

        while (true)
        {
            // At least one track is needed. The upper bound is exclusive, so every index from 0 to
            // Count-1 can be chosen.
            AudioSource current = MusicTracks[Random.Range(0, MusicTracks.Count)];
            current.Play();
            
                while (current.isPlaying)
                {
                    yield return new WaitForSeconds(1);
                }
            
            current.Stop();
            yield return new WaitForSeconds(1);
        }
    }
}
