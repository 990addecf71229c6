// Stand-in for Ovani Sound's Simple Audio Manager (not its code): a music player whose songs are clips, played through the
// AudioSource under it (the engine stand-in's audio keeps the play state; nothing is heard). The song's intensity layers
// and blends are not mixed: choosing a song plays its clip.
using UnityEngine;

namespace SimpleAudioManager
{
    public class Manager : MonoBehaviour
    {
        public class PlaySongOptions
        {
            public int song;
            public int intensity;
            public float startTime;
            public float blendInTime;
        }

        public static Manager instance;

        public AudioClip[] Songs = new AudioClip[0];

        public int SongCount => Songs.Length;

        void Awake() => instance = this;

        public void PlaySong(int songIndex) => PlaySong(new PlaySongOptions { song = songIndex });

        public void PlaySong(PlaySongOptions options)
        {
            var source = GetComponentInChildren<AudioSource>();
            source.clip = Songs[options.song];
            source.Play();
        }
    }
}
