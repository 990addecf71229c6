using Essentials.Network;
using Essentials.RESTAPI;
using Essentials.RESTAPI.AccountManager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the level music after a delay, with randomized pitch and a volume fade-in
/// </summary>
public class HODLMusicEngine : MonoBehaviour, IProceduralLevelElement
{
    [SerializeField]
    private float startDelay;
    [SerializeField]
    private float randomPitch_Min = 0.9f;
    [SerializeField]
    private float randomPitch_Max = 1.1f;
    [SerializeField]
    private float fadeInTime = 3;
    public void CleanUp()
    {
    }

    public void DebugGenerate(ProceduralLevelGenerator proceduralLevelGenerator)
    {
    }

    public IEnumerator GenerateLevelElements(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        StartCoroutine(StartMusic());
        yield return new WaitForFixedUpdate();
    }

    public IEnumerator FinalizeLevelElements(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        yield return new WaitForFixedUpdate();
    }

    public string GeneratorMessage()
    {
        return "Generating dimensional music";
    }

    public void ActivateMusic()
    {
        StartCoroutine(StartMusic());
    }

    private IEnumerator StartMusic()
    {
        if (Application.isPlaying)
        {
            // The manager instance is fetched before the delay, so the instance present at the
            // start is the one that plays.
            var manager = SimpleAudioManager.Manager.instance;
            yield return new WaitForSeconds(startDelay);
            {
                var options = new SimpleAudioManager.Manager.PlaySongOptions();

                options.song = 0;
                options.intensity = 0;
                options.startTime = 0;
                // blendInTime is passed to the audio manager. The fade below acts separately, on
                // the AudioSource volumes.
                options.blendInTime = 10;
                manager.PlaySong(options);
                // Only AudioSources present under the manager at this moment are faded and
                // pitched. Each source gets its own random pitch between the minimum and the
                // maximum.
                var audioSources = manager.gameObject.GetComponentsInChildren<AudioSource>();
                foreach (var item in audioSources)
                {
                    item.volume = 0;
                    item.pitch = Random.Range(randomPitch_Min, randomPitch_Max);
                }

                float targetVolume = 0.5f; // Adjust this value as needed
                float elapsedTime = 0;

                while (elapsedTime < fadeInTime)
                {
                    elapsedTime += Time.deltaTime;
                    // The fade is linear. With fadeInTime 3, a volume of 0.25 is reached after 1.5
                    // seconds.
                    float newVolume = Mathf.Lerp(0f, targetVolume, elapsedTime / fadeInTime);
                    foreach (var item in audioSources)
                    {
                        item.volume = newVolume;
                    }
                    yield return null;
                }

                // Sets the target volume exactly. This also covers a fadeInTime of zero or less,
                // where the loop body never runs.
                foreach (var item in audioSources)
                {
                    item.volume = targetVolume;
                }
            }
        }
    }

    public IProceduralLevelElement.LevelElementClassifier Classifier { get { return IProceduralLevelElement.LevelElementClassifier.None; } }
}
