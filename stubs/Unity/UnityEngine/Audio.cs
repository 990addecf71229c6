// Stand-in for the Unity engine (not Unity's code): AudioClip, AudioSource, AudioListener and AudioMixer, written from Unity's documented behaviour.
// Nothing is heard: a source counts as playing until its clip's length has passed in game time (Time.time).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // The stand-in's own (Unity's clips are imported assets): a silent clip of the given length in seconds.
        public AudioClip(string name, float length) { this.name = name; this.length = length; }

        public float length { get; }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] internal AudioClip m_audioClip;
        [SerializeField] internal float m_Volume = 1f;
        [SerializeField] internal float m_Pitch = 1f;
        [SerializeField] internal bool m_Loop;

        float? playEnd;                                     // when the clip started by Play ends (infinity while looping)
        readonly List<float> oneShotEnds = new List<float>();

        public AudioClip clip { get => m_audioClip; set => m_audioClip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }

        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled) Stop();           // a disabled source, or one on an inactive object, stops
                oneShotEnds.RemoveAll(end => end <= Time.time);
                if (playEnd.HasValue && playEnd.Value <= Time.time) playEnd = null;
                return playEnd.HasValue || oneShotEnds.Count > 0;
            }
        }

        public void Play()
        {
            if (!CanPlay() || !clip) return;
            playEnd = loop ? float.PositiveInfinity : Time.time + Duration(clip);
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!clip) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            if (CanPlay()) oneShotEnds.Add(Time.time + Duration(clip));
        }

        public void Stop() { playEnd = null; oneShotEnds.Clear(); }

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        float Duration(AudioClip c) => pitch == 0f ? float.PositiveInfinity : c.length / Mathf.Abs(pitch);
    }

    public sealed class AudioListener : Behaviour
    {
        // Held only: nothing is heard, and sources keep their playing state.
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed;

        // The stand-in's own (Unity's mixers are edited assets): a mixer with these exposed parameters, each starting at 0.
        public AudioMixer(params string[] exposedParameters) { exposed = exposedParameters.ToDictionary(p => p, p => 0f); }

        // Both return false when the parameter is not exposed, as Unity does.
        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name)) return false;
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }
}
