/*
 * Exercises the game's audio components in built scenes: a ten-source sound pool used by buttons,
 * toggles and RandomPitch sounds, a random-track playlist, a soundscape that drifts pitch and
 * volume, an attribution panel, and the settings menu that writes mixer levels and PlayerPrefs.
 * Each test builds its objects in the LoadScene callback, then moves game time with EngineLoop.Run
 * or Step and reads the mixer, the sources or the texts. For RandomPitch a play is detected by
 * _Pitch taking a new random value.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AudioTests : EngineTest
    {
        /// <summary>
        /// A single left-button event shared by all tests and passed to OnPointerClick to stand for
        /// a user click on a button or toggle.
        /// </summary>
        static readonly PointerEventData LeftClick = new PointerEventData(null) { button = PointerEventData.InputButton.Left };

        /// <summary>
        /// The pool's sources in child order, filled by AddSoundPool so tests can tell which source
        /// a sound landed on.
        /// </summary>
        AudioSource[] pool;

        /// <summary>
        /// Builds the pool: an AudioManagement whose mixer exposes only "Technical", with ten
        /// AudioSource children named Sound 1 to Sound 10.
        /// </summary>
        AudioManagement AddSoundPool()
        {
            var manager = Add<AudioManagement>("AudioManagement");
            manager.Mixer = new AudioMixer("Technical");
            pool = Enumerable.Range(1, 10).Select(i => Add<AudioSource>("Sound " + i, manager.transform)).ToArray();
            return manager;
        }

        /// <summary>
        /// Makes a RandomPitch with its own source holding a clip of the given length at volume 0.7
        /// and a pitch range of 1.5 to 2; the 0.7 lets a test check that a pool source takes over
        /// the volume.
        /// </summary>
        static RandomPitch AddRandomPitch(string name, float clipLength)
        {
            var sound = Add<RandomPitch>(name, null, typeof(AudioSource));
            sound.Audio.clip = new AudioClip(name, clipLength);
            sound.Audio.volume = 0.7f;
            sound.PitchMinMax = new Vector2(1.5f, 2f);
            return sound;
        }

        /// <summary>
        /// Builds the settings menu with a mixer holding every group and mute parameter, a 0.3 s
        /// test sound, five sliders, a reset button and two toggles wired to ToggleMusic and
        /// ToggleSoundPermanent.
        /// </summary>
        static SystemAudio AddAudioMenu()
        {
            var menu = Add<SystemAudio>("AudioSettings");
            menu.Mixer = new AudioMixer("Master", "Music", "Sound", "Ambient", "Voice", "ToggleMusic", "ToggleSound", "Technical");
            menu.TestSound = Add<AudioSource>("TestSound", menu.transform);
            menu.TestSound.clip = new AudioClip("test", 0.3f);
            menu.AudioVolumeOption = Add<Slider>("Volume", menu.transform);
            menu.AudioMusicOption = Add<Slider>("Music", menu.transform);
            menu.AudioSoundOption = Add<Slider>("Sound", menu.transform);
            menu.AudioAmbientOption = Add<Slider>("Ambient", menu.transform);
            menu.AudioVoiceOption = Add<Slider>("Voice", menu.transform);
            menu.ResetAudioButton = Add<Button>("Reset", menu.transform);
            menu.MuteMusicToggle = Add<Toggle>("MuteMusic", menu.transform);
            menu.MuteMusicToggle.onValueChanged.AddListener(menu.ToggleMusic);
            menu.MuteSoundToggle = Add<Toggle>("MuteSound", menu.transform);
            menu.MuteSoundToggle.onValueChanged.AddListener(menu.ToggleSoundPermanent);
            return menu;
        }

        /// <summary>
        /// Reads an exposed mixer parameter and fails the test if the mixer doesn't have it.
        /// </summary>
        static float Level(AudioMixer mixer, string parameter)
        {
            Assert.True(mixer.GetFloat(parameter, out float value));
            return value;
        }

        [Fact]
        public void The_sound_pool_serves_its_children_by_entry_and_mutes_the_Technical_group_at_once_or_over_a_second()
        {
            AudioManagement audio = null;
            LoadScene("Audio", () => audio = AddSoundPool());

            Assert.Same(audio, GamePlayStatics.AudioManager);
            // Entries map onto the pool in child order: UI_1 is the first source, Sound_3 the
            // third, Sound_10 the tenth.
            Assert.Same(pool[0], AudioManagement.GetSoundElement(AudioElementEntry.UI_1));
            Assert.Same(pool[2], AudioManagement.GetSoundElement(AudioElementEntry.Sound_3));
            Assert.Same(pool[9], AudioManagement.GetSoundElement(AudioElementEntry.Sound_10));

            audio.MuteAudio();
            // -80 is the muted level of the Technical group and 0 the open one.
            Assert.Equal(-80f, Level(audio.Mixer, "Technical"));
            audio.Unmute();
            Assert.Equal(0f, Level(audio.Mixer, "Technical"));

            audio.MuteSmooth();
            EngineLoop.Run(0.5f);
            // The expected levels fit a linear ramp over one second from the current level to the
            // target: half a second of muting from 0 gives about -40, and a quarter second of
            // unmuting from -40 gives about -30.
            Assert.InRange(Level(audio.Mixer, "Technical"), -44f, -38f);
            audio.UnmuteSmooth();
            EngineLoop.Run(0.25f);
            Assert.InRange(Level(audio.Mixer, "Technical"), -33f, -27f);
            EngineLoop.Run(1f);
            Assert.Equal(0f, Level(audio.Mixer, "Technical"));
            audio.MuteSmooth();
            // From 0, a little over a second of muting lands exactly on the floor of -80.
            EngineLoop.Run(1.1f);
            Assert.Equal(-80f, Level(audio.Mixer, "Technical"));
        }

        [Fact]
        public void Clicking_a_button_or_flipping_a_toggle_plays_its_sound_on_the_chosen_pool_source_at_a_pitch_from_its_range()
        {
            Button play = null;
            Toggle mute = null;
            var click = new AudioClip("click", 0.2f);
            LoadScene("Menu", () =>
            {
                AddSoundPool();
                var buttonSound = Add<InteractionSound>("Play", null, typeof(Button));
                buttonSound.SoundToPlay = click;
                buttonSound.AudioElement = AudioElementEntry.Sound_3;
                buttonSound.PitchMinMax = new Vector2(1.2f, 1.4f);
                play = buttonSound.GetComponent<Button>();
                // The toggle's sound sets no AudioElement, and the assertions below expect it on
                // pool[0], the UI_1 source.
                var toggleSound = Add<InteractionSound>("Mute", null, typeof(Toggle));
                toggleSound.SoundToPlay = click;
                toggleSound.PitchMinMax = new Vector2(0.8f, 0.9f);
                mute = toggleSound.GetComponent<Toggle>();
            });

            play.OnPointerClick(LeftClick);
            Assert.Same(pool[2], Assert.Single(pool, s => s.isPlaying));
            Assert.InRange(pool[2].pitch, 1.2f, 1.4f);
            // Waits for the click to end so the next Single check sees only the toggle's sound.
            RunUntil(() => !pool[2].isPlaying);

            mute.OnPointerClick(LeftClick);
            Assert.Same(pool[0], Assert.Single(pool, s => s.isPlaying));
            Assert.InRange(pool[0].pitch, 0.8f, 0.9f);
            RunUntil(() => !pool[0].isPlaying);
            // Flipping the toggle back off plays the click again, so both directions of the toggle
            // sound.
            mute.OnPointerClick(LeftClick);
            Assert.False(mute.isOn);
            Assert.True(pool[0].isPlaying);
        }

        [Fact]
        public void RandomPitch_plays_its_clip_at_a_new_pitch_from_its_range_on_its_own_source_or_on_a_pool_source()
        {
            RandomPitch hum = null, crash = null;
            LoadScene("Pitch", () =>
            {
                AddSoundPool();
                hum = AddRandomPitch("Hum", 0.5f);
                crash = AddRandomPitch("Crash", 0.5f);
                crash.UseSoundSystem = true;
            });
            // The pitch is already inside its range right after loading, before any play.
            Assert.InRange(hum.Audio.pitch, 1.5f, 2f);

            hum._PlayPitched();
            Assert.True(hum.Audio.isPlaying);
            Assert.InRange(hum.Audio.pitch, 1.5f, 2f);
            hum.Stop();
            Assert.False(hum.Audio.isPlaying);

            // Each play draws a new _Pitch, so comparing it before and after shows whether a play
            // happened; the NotEqual below relies on two draws from 1.5 to 2 differing.
            float pitchBefore = crash._Pitch;
            crash._PlayPitched();
            var played = Assert.Single(pool, s => s.isPlaying);
            Assert.NotEqual(pitchBefore, crash._Pitch);
            Assert.Same(crash.Audio.clip, played.clip);
            Assert.Equal(crash._Pitch, played.pitch);
            // The pool source takes the RandomPitch's clip, pitch and 0.7 volume, while the
            // RandomPitch's own source stays silent.
            Assert.Equal(0.7f, played.volume);
            Assert.False(crash.Audio.isPlaying);
        }

        [Fact]
        public void Play_through_the_sound_pool_plays_its_own_clip_on_a_pool_source()
        {
            RandomPitch crash = null;
            LoadScene("Pitch", () =>
            {
                AddSoundPool();
                crash = AddRandomPitch("Crash", 0.5f);
                crash.UseSoundSystem = true;
            });

            crash.Play();

            var played = Assert.Single(pool, s => s.isPlaying);
            Assert.Same(crash.Audio.clip, played.clip);
            Assert.Equal(crash._Pitch, played.pitch);
        }

        [Fact]
        public void WaitUntilFinished_skips_a_play_while_the_last_sound_on_its_source_or_the_pool_still_plays()
        {
            RandomPitch hum = null, crash = null;
            LoadScene("Pitch", () =>
            {
                AddSoundPool();
                hum = AddRandomPitch("Hum", 0.5f);
                hum.WaitUntilFinished = true;
                crash = AddRandomPitch("Crash", 0.5f);
                crash.UseSoundSystem = crash.WaitUntilFinished = true;
            });

            // The second call comes while the first 0.5 s clip still plays, so it is skipped and
            // _Pitch keeps its value.
            hum._PlayPitched();
            float humPitch = hum._Pitch;
            hum._PlayPitched();
            Assert.Equal(humPitch, hum._Pitch);

            crash._PlayPitched();
            float crashPitch = crash._Pitch;
            crash._PlayPitched();
            Assert.Equal(crashPitch, crash._Pitch);
            // Only one pool source plays, so the skipped call started nothing.
            Assert.Single(pool, s => s.isPlaying);

            // Once the whole pool is silent, the next call plays and draws a new pitch.
            RunUntil(() => !pool.Any(s => s.isPlaying));
            crash._PlayPitched();
            Assert.NotEqual(crashPitch, crash._Pitch);
            Assert.Single(pool, s => s.isPlaying);
        }

        [Fact]
        public void With_a_cooldown_a_sound_plays_once_per_cooldown_of_game_time()
        {
            RandomPitch hum = null;
            LoadScene("Pitch", () =>
            {
                hum = AddRandomPitch("Hum", 0.05f);
                hum.UseCooldown = true;
                hum.Cooldown = 0.12f;
            });

            // One call every 0.05 s for 40 steps, counting plays by _Pitch changes. With a 0.12 s
            // cooldown a play at 0.05 s blocks the calls at 0.10 and 0.15 s and the call at 0.20 s
            // plays, so steps 0, 3, …, 39 play: 14 in all.
            int plays = 0;
            for (int step = 0; step < 40; step++)
            {
                EngineLoop.Run(0.05f);
                float pitch = hum._Pitch;
                hum._PlayPitched();
                if (hum._Pitch != pitch) plays++;
            }

            Assert.Equal(14, plays);
        }

        [Fact]
        public void A_random_sequence_plays_pool_sounds_at_its_rate_for_its_duration_and_Stop_ends_it()
        {
            RandomPitch spark = null;
            LoadScene("Pitch", () =>
            {
                AddSoundPool();
                spark = AddRandomPitch("Spark", 0.05f);
                // Minimum and maximum are equal, fixing the rate at ten sounds a second.
                spark.SoundsPerSecondMinMax = new Vector2(10f, 10f);
            });

            // Counts the frames in which _Pitch changed; several plays inside one frame count
            // once.
            int PitchChangesWithin(float seconds)
            {
                int changes = 0;
                for (float t = 0; t < seconds; t += Frame)
                {
                    float pitch = spark._Pitch;
                    EngineLoop.Step(Frame);
                    if (spark._Pitch != pitch) changes++;
                }
                return changes;
            }

            float before = spark._Pitch;
            spark._PlayRandomSequence(1f);
            Assert.NotEqual(before, spark._Pitch);
            Assert.Single(pool, s => s.isPlaying);
            // The sequence's first sound plays at once inside _PlayRandomSequence and is the 1 +;
            // a second at ten a second gives 10, with room for one more at the boundary.
            Assert.InRange(1 + PitchChangesWithin(2f), 10, 11);

            spark._PlayRandomSequence(1f);
            EngineLoop.Run(0.35f);
            spark.Stop();
            // Stop ends the running sequence, so the following second brings no plays.
            Assert.Equal(0, PitchChangesWithin(1f));
        }

        /// <summary>
        /// Builds a RandomMusic with three child tracks, each holding a 0.5 s clip.
        /// </summary>
        RandomMusic LoadPlaylist()
        {
            RandomMusic music = null;
            LoadScene("Music", () =>
            {
                music = Add<RandomMusic>("Music");
                for (int i = 1; i <= 3; i++) Add<AudioSource>("Track " + i, music.transform).clip = new AudioClip("track" + i, 0.5f);
            });
            return music;
        }

        [Fact]
        public void The_playlist_plays_one_random_track_at_a_time_with_a_pause_between_tracks()
        {
            var music = LoadPlaylist();
            var tracks = music.GetComponentsInChildren<AudioSource>();

            music.StartPlaying();
            // heard collects the distinct tracks started; silentSince holds the time the current
            // silence began, or -1 while a track plays.
            var heard = new HashSet<AudioSource> { Assert.Single(tracks, t => t.isPlaying) };
            int starts = 1;
            float silentSince = -1;
            for (float elapsed = 0; elapsed < 20f; elapsed += Frame)
            {
                EngineLoop.Step(Frame);
                var playing = tracks.Where(t => t.isPlaying).ToList();
                Assert.True(playing.Count <= 1);
                if (playing.Count == 0 && silentSince < 0) silentSince = Time.time;
                if (playing.Count == 1 && silentSince >= 0)
                {
                    // Every pause between two tracks lasts 1 to 2 s.
                    Assert.InRange(Time.time - silentSince, 1f, 2f);
                    heard.Add(playing[0]);
                    starts++;
                    silentSince = -1;
                }
            }

            // With 0.5 s tracks and 1 to 2 s pauses a cycle lasts 1.5 to 2.5 s; the expected 9 to
            // 12 starts over 20 s, counting the first, lie within that span.
            Assert.InRange(starts, 9, 12);
            // More than one distinct track was heard, so the picks vary.
            Assert.True(heard.Count > 1);
        }

        [Fact]
        public void Starting_the_playlist_again_restarts_it_and_StopPlaying_silences_it_for_good()
        {
            var music = LoadPlaylist();
            var tracks = music.GetComponentsInChildren<AudioSource>();

            music.StartPlaying();
            // A second StartPlaying restarts the playlist, and the loop checks that the restart
            // never leaves two tracks playing together.
            music.StartPlaying();
            for (float elapsed = 0; elapsed < 10f; elapsed += Frame)
            {
                Assert.True(tracks.Count(t => t.isPlaying) <= 1);
                EngineLoop.Step(Frame);
            }

            music.StopPlaying();
            // StopPlaying silences the current track at once, and no track starts in the next five
            // seconds.
            Assert.DoesNotContain(tracks, t => t.isPlaying);
            for (float elapsed = 0; elapsed < 5f; elapsed += Frame)
            {
                EngineLoop.Step(Frame);
                Assert.DoesNotContain(tracks, t => t.isPlaying);
            }
        }

        [Fact]
        public void The_soundscape_starts_its_sources_and_drifts_their_pitch_and_volume_toward_random_targets_in_range()
        {
            AudioSource wind = null;
            LoadScene("Ambience", () =>
            {
                var scape = Add<SoundScape>("SoundScape");
                wind = Add<AudioSource>("Wind", scape.transform);
                wind.clip = new AudioClip("wind", 60f);
                scape.soundScapeEntries.Add(new SoundScapeEntry
                {
                    Identifier = "Wind", AudioSource = wind, PitchMin = 1.5f, PitchMax = 2f, VolumeMin = 0.2f, VolumeMax = 0.4f,
                    LerpPitch = true, LerpVolume = true
                });
            });
            Assert.True(wind.isPlaying);

            EngineLoop.Run(1f);
            // After one second pitch and volume are still moving from the source's starting values
            // toward the entry's ranges of 1.5 to 2 and 0.2 to 0.4.
            Assert.InRange(wind.pitch, 1.3f, 1.65f);
            Assert.InRange(wind.volume, 0.48f, 0.63f);

            EngineLoop.Run(4f);
            float low = float.MaxValue, high = float.MinValue;
            for (float elapsed = 0; elapsed < 10f; elapsed += Frame)
            {
                EngineLoop.Step(Frame);
                // From five seconds on, every frame stays inside both ranges, give or take a
                // hundredth.
                Assert.InRange(wind.pitch, 1.49f, 2f);
                Assert.InRange(wind.volume, 0.19f, 0.41f);
                low = Mathf.Min(low, wind.pitch);
                high = Mathf.Max(high, wind.pitch);
            }
            // The pitch spans more than 0.02 over ten seconds, so the drift keeps choosing new
            // targets instead of settling.
            Assert.True(high - low > 0.02f);
        }

        [Fact]
        public void Without_a_play_chance_only_looping_entries_are_stopped_and_silent_ones_stay_silent()
        {
            SoundScape scape = null;
            // Adds an entry with PlayChance 0 for a 60 s clip, looping or not; the test expects
            // the soundscape to start none of them and to stop only the looping ones.
            AudioSource AddEntry(string name, bool looping)
            {
                var source = Add<AudioSource>(name, scape.transform);
                source.clip = new AudioClip(name, 60f);
                source.loop = looping;
                scape.soundScapeEntries.Add(new SoundScapeEntry { Identifier = name, AudioSource = source, PlayChance = 0, IsLooping = looping });
                return source;
            }
            AudioSource rain = null, birds = null, thunder = null;
            LoadScene("Ambience", () =>
            {
                scape = Add<SoundScape>("SoundScape");
                rain = AddEntry("Rain", true);
                birds = AddEntry("Birds", false);
                thunder = AddEntry("Thunder", false);
            });

            rain.Play();
            birds.Play();
            // The sources were started by hand; after 0.2 s the looping rain is stopped, the
            // one-shot birds play on and thunder never started.
            EngineLoop.Run(0.2f);

            Assert.False(rain.isPlaying);
            Assert.True(birds.isPlaying);
            Assert.False(thunder.isPlaying);
        }

        [Fact]
        public void The_soundscape_volume_scales_lerped_entries_once_and_Disable_and_EnableSoundScape_fade_them_out_and_back()
        {
            SoundScape scape = null;
            AudioSource wind = null;
            LoadScene("Ambience", () =>
            {
                scape = Add<SoundScape>("SoundScape");
                scape.SoundScapeVolume = 0.5f;
                wind = Add<AudioSource>("Wind", scape.transform);
                wind.clip = new AudioClip("wind", 60f);
                scape.soundScapeEntries.Add(new SoundScapeEntry { Identifier = "Wind", AudioSource = wind, VolumeMin = 0.8f, VolumeMax = 0.8f, LerpVolume = true });
            });
            EngineLoop.Run(5f);
            // 0.8 times the soundscape volume of 0.5 gives 0.4, and after five seconds it is still
            // 0.4, so the scale is applied once and not again on each update.
            Assert.InRange(wind.volume, 0.39f, 0.41f);

            scape.DisableSoundScape();
            EngineLoop.Run(5f);
            // DisableSoundScape fades the lerped volume to about 0 within five seconds.
            Assert.InRange(wind.volume, 0f, 0.01f);

            scape.EnableSoundScape();
            EngineLoop.Run(5f);
            // After EnableSoundScape the expected level is the entry's full 0.8, without the 0.5
            // scale.
            Assert.InRange(wind.volume, 0.79f, 0.81f);
        }

        [Fact]
        public void Audio_credits_show_the_library_and_each_entry_as_rich_text_when_the_panel_is_shown()
        {
            var list = ScriptableObject.CreateInstance<AudioAttributionList>();
            list.LibraryName = "Free Sounds";
            list.LibraryURL = "https://sounds.example";
            list.AttributionEntries.Add(new AudioAttributionEntry { Title = "Laser", Author = "Kim", URL = "https://sounds.example/laser", Attribution = "CC BY 4.0" });
            list.AttributionEntries.Add(new AudioAttributionEntry { Title = "Wind", Author = "Ola", URL = "https://sounds.example/wind", Attribution = "CC0" });
            AudioCredits credits = null;
            TextMeshProUGUI text = null;
            LoadScene("Credits", () =>
            {
                credits = Add<AudioCredits>("Credits");
                credits.audioAttributionList = list;
                credits.textDisplay = text = Add<TextMeshProUGUI>("Text", credits.transform);
                credits.gameObject.SetActive(false);
            });
            // While the panel is inactive the text stays empty; it is filled when the object
            // becomes active.
            Assert.Equal("", text.text);

            credits.gameObject.SetActive(true);

            // The library name in bold, its link italic, blue and underlined, a blank line, then
            // for each entry a size-30 block of bold labels for title, author, link and
            // attribution, each block ending in a blank line.
            Assert.Equal(
                "<b>Free Sounds</b>\n<i><color=#3498db><u>https://sounds.example</u></color></i>\n\n" +
                "<size=30><b>Title:</b> Laser\n<b>Author:</b> Kim\n<b>URL:</b> <color=#3498db><u>https://sounds.example/laser</u></color>\n<b>Attribution:</b> CC BY 4.0\n\n</size>" +
                "<size=30><b>Title:</b> Wind\n<b>Author:</b> Ola\n<b>URL:</b> <color=#3498db><u>https://sounds.example/wind</u></color>\n<b>Attribution:</b> CC0\n\n</size>",
                text.text);
        }

        [Fact]
        public void Audio_credits_without_a_list_or_a_text_leave_everything_as_it_is()
        {
            TextMeshProUGUI text = null;
            LoadScene("Credits", () =>
            {
                var withoutList = Add<AudioCredits>("Credits");
                withoutList.textDisplay = text = Add<TextMeshProUGUI>("Text", withoutList.transform);
                text.text = "Credits";
                // One panel has a text but no list, the other a list but no text; neither may log
                // an error or exception, and the first text stays as it was.
                Add<AudioCredits>("MoreCredits").audioAttributionList = ScriptableObject.CreateInstance<AudioAttributionList>();
            });

            Assert.Equal("Credits", text.text);
            Assert.DoesNotContain(Log, l => l.type == LogType.Exception || l.type == LogType.Error);
        }

        [Fact]
        public void Audio_settings_set_the_mixer_and_player_prefs_and_come_back_on_the_next_start()
        {
            SystemAudio menu = null;
            LoadScene("Settings", () => menu = AddAudioMenu());
            // The defaults fit level = (slider − 0.5) × 120: 0.37 gives −15.6 and 0.34 gives
            // −19.2; later 0.75 gives 30 and 0.25 gives −30.
            Assert.Equal(0f, Level(menu.Mixer, "Master"), 3);
            Assert.Equal(-15.6f, Level(menu.Mixer, "Sound"), 3);
            Assert.Equal(-19.2f, Level(menu.Mixer, "Ambient"), 3);
            Assert.Equal(0.37f, menu.AudioSoundOption.value, 3);
            // Starting the menu doesn't play the test sound.
            Assert.False(menu.TestSound.isPlaying);

            menu.AudioMusicOption.value = 0.75f;
            menu.AudioSoundOption.value = 0.25f;
            // The click turns the sound mute on, which sets ToggleSound to −80 and plays the test
            // sound.
            menu.MuteSoundToggle.OnPointerClick(LeftClick);

            Assert.Equal(30f, Level(menu.Mixer, "Music"), 3);
            Assert.Equal(-30f, Level(menu.Mixer, "Sound"), 3);
            Assert.Equal(-80f, Level(menu.Mixer, "ToggleSound"));
            Assert.True(menu.TestSound.isPlaying);
            Assert.Equal(30f, PlayerPrefs.GetFloat("Music"), 3);
            Assert.Equal(-30f, PlayerPrefs.GetFloat("Sound"), 3);
            // PlayerPrefs keep the decibel levels, not slider values, and the sound mute as 1.
            Assert.Equal(1, PlayerPrefs.GetInt("ToggleSound"));
            PlayerPrefs.Save();

            SceneManager.LoadScene("Settings");
            EngineLoop.Step(Frame);

            // After the reload the sliders map the saved levels back, 30 to 0.75 and −30 to 0.25;
            // the mute toggle is on, and restoring it doesn't play the test sound.
            Assert.Equal(0.5f, menu.AudioVolumeOption.value, 3);
            Assert.Equal(0.75f, menu.AudioMusicOption.value, 3);
            Assert.Equal(0.25f, menu.AudioSoundOption.value, 3);
            Assert.Equal(0f, Level(menu.Mixer, "Master"), 3);
            Assert.Equal(30f, Level(menu.Mixer, "Music"), 3);
            Assert.Equal(-30f, Level(menu.Mixer, "Sound"), 3);
            Assert.Equal(-80f, Level(menu.Mixer, "ToggleSound"));
            Assert.True(menu.MuteSoundToggle.isOn);
            Assert.False(menu.TestSound.isPlaying);
        }

        [Fact]
        public void A_moved_slider_lifts_its_group_mute_and_the_reset_button_restores_every_default_level()
        {
            SystemAudio menu = null;
            LoadScene("Settings", () => menu = AddAudioMenu());

            menu.MuteMusicToggle.OnPointerClick(LeftClick);
            Assert.Equal(-80f, Level(menu.Mixer, "ToggleMusic"));
            menu.AudioMusicOption.value = 1f;
            // Moving the music slider lifts the music mute, setting ToggleMusic back to 0.
            Assert.Equal(0f, Level(menu.Mixer, "ToggleMusic"));

            menu.AudioVolumeOption.value = 0.1f;
            menu.AudioSoundOption.value = 0.9f;
            menu.AudioAmbientOption.value = 0.9f;
            menu.AudioVoiceOption.value = 0.2f;
            menu.MuteSoundToggle.OnPointerClick(LeftClick);
            // Waits for the test sound from the mute click to end, so the playing sound checked
            // after the reset comes from the reset.
            RunUntil(() => !menu.TestSound.isPlaying);

            menu.ResetAudioButton.OnPointerClick(LeftClick);

            // Reset returns the sliders to 0.5, 0.5, 0.37, 0.34 and 0.5, giving the levels 0, 0,
            // −15.6, −19.2 and 0 below, and lifts the sound mute.
            Assert.Equal(new[] { 0.5f, 0.5f, 0.37f, 0.34f, 0.5f },
                new[] { menu.AudioVolumeOption, menu.AudioMusicOption, menu.AudioSoundOption, menu.AudioAmbientOption, menu.AudioVoiceOption }.Select(s => s.value));
            Assert.Equal(0f, Level(menu.Mixer, "Master"), 3);
            Assert.Equal(0f, Level(menu.Mixer, "Music"), 3);
            Assert.Equal(-15.6f, Level(menu.Mixer, "Sound"), 3);
            Assert.Equal(-19.2f, Level(menu.Mixer, "Ambient"), 3);
            Assert.Equal(0f, Level(menu.Mixer, "Voice"), 3);
            Assert.Equal(0f, Level(menu.Mixer, "ToggleSound"));
            Assert.True(menu.TestSound.isPlaying);
            // The reset levels are written to PlayerPrefs as well.
            Assert.Equal(-19.2f, PlayerPrefs.GetFloat("Ambient"), 3);
        }

        [Fact]
        public void The_ambient_mute_keeps_the_level_to_restore_and_the_delayed_sound_toggle_waits_half_a_second()
        {
            SystemAudio menu = null;
            LoadScene("Settings", () => menu = AddAudioMenu());
            menu.AudioAmbientOption.value = 0.75f;

            // Muting the ambient group drops it to −80 while PlayerPrefs keep 30, the level of the
            // 0.75 slider, and unmuting restores that level.
            menu.ToggleAmbient(true);
            Assert.Equal(-80f, Level(menu.Mixer, "Ambient"));
            Assert.Equal(30f, PlayerPrefs.GetFloat("Ambient"), 3);
            menu.ToggleAmbient(false);
            Assert.Equal(30f, Level(menu.Mixer, "Ambient"), 3);

            menu.ToggleSoundDelayed(true);
            EngineLoop.Run(0.4f);
            Assert.Equal(0f, Level(menu.Mixer, "ToggleSound"));
            EngineLoop.Run(0.2f);
            // The delayed toggle applies the mute half a second later: still 0 at 0.4 s, −80 by
            // 0.6 s.
            Assert.Equal(-80f, Level(menu.Mixer, "ToggleSound"));
        }
    }
}
