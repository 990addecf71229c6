/*
 * Plays the boss encounter and the systems around it in built scenes: the zone that locks the auto
 * scroller and wakes a spawned boss, the scroller's movement, a damage-scaling buff, the level
 * music, the save shrine, interaction, dialogue and hint prompts, and a full run of the first
 * level. Helpers build a HUD whose boss bar starts hidden, a ship the test places by hand, and a
 * one-frame press of Aktion. Each test moves time with EngineLoop and reads positions, health and
 * HUD texts.
 */
using System.IO;
using System.Reflection;
using Host;
using PritaRel.Basics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class BossEncounterTests : EngineTest
    {
        /// <summary>
        /// Builds a HUD with an info text, a boss bar and name with the bar hidden, and a dialog
        /// panel with its message text.
        /// </summary>
        static HUD Hud()
        {
            var hud = Add<HUD>("HUD");
            hud.InfoText = Add<TextMeshProUGUI>("Info", hud.transform);
            (hud.Bossbar, hud.BossName) = (Add<Slider>("Bar", hud.transform), Add<TextMeshProUGUI>("Name", hud.transform));
            hud.Bossbar.gameObject.SetActive(false);
            var panel = hud.DialogMessage = Add<DialogMessage>("Dialog", hud.transform);
            panel.MessageText = Add<TextMeshProUGUI>("Message", panel.transform);
            return hud;
        }

        // The player's ship as the zones see it (the test flies it: its Player takes no input).
        static GameobjectData Pilot(Vector3 position)
        {
            // Both a 2D and a 3D collider let the ship enter triggers of either kind, such as the
            // shrine's BoxCollider2D and the zones' BoxCollider; the kinematic body keeps it where
            // the test puts it.
            var ship = Add<GameobjectData>("Player", null, typeof(CircleCollider2D), typeof(SphereCollider), typeof(Rigidbody));
            (ship.GetComponent<Rigidbody>().isKinematic, ship.transform.position) = (true, position);
            ship.gameObject.AddComponent<Player>().enabled = false;
            return ship;
        }

        /// <summary>
        /// Holds Aktion for one frame and releases it on the next, so the press and the release
        /// each get a frame of their own.
        /// </summary>
        static void Aktion()
        {
            Input.SetButton("Aktion", true);
            EngineLoop.Step(Frame);
            Input.SetButton("Aktion", false);
            EngineLoop.Step(Frame);
        }

        [Fact]
        public void Only_the_player_entering_the_boss_zone_locks_the_scroller_and_activates_the_spawned_boss_whose_AI_was_held_and_whose_bar_shows_until_its_kill_releases_the_scroller()
        {
            (HUD hud, BossSpawner spawner, AutoScroller scroller, BossZone zone) = (null, null, null, null);
            LoadScene("Arena", () =>
            {
                hud = Hud();
                (scroller = Add<AutoScroller>("Scroller")).CorrectionSpeed = 0.2f;
                Add<SimpleAudioManager.Manager>("Music"); // no boss song: two songs at most
                var template = Add<BossObject>("Kraken", EngineLoop.CreatePrefabRoot("Prefabs").transform);
                template.activateAllAIs = true;
                template.Boss = Add<GameobjectData>("Body", template.transform, typeof(EnemyAI));
                spawner = Add<BossSpawner>("Spawner");
                (spawner.transform.position, spawner.BossName, spawner.BossTemplate) = (new Vector3(15, 0, 0), "Kraken", template);
                zone = Add<BossZone>("Zone", null, typeof(BoxCollider));
                (zone.transform.position, zone.DisableAfterTrigger, zone.GetComponent<BoxCollider>().isTrigger) = (new Vector3(10, 0, 0), false, true);
                zone.StartBossSequence = Scenes.Sequence(zone.gameObject, spawner.ActivateBoss);
                spawner.OnBossKilled.AddListener(zone.ReleasePlayer);
            });
            spawner.SpawnBoss();
            // A kinematic body that isn't the player, inside the zone: after the step the boss is
            // still at the spawner's x of 15 with its AI off, the scroller is free and the bar
            // hidden.
            var drone = Add<Rigidbody>("Drone", null, typeof(SphereCollider));
            (drone.isKinematic, drone.position) = (true, zone.transform.position);
            EngineLoop.Step(Time.fixedDeltaTime);
            var (boss, ai) = (spawner.GetComponentInChildren<BossObject>().Boss, spawner.GetComponentInChildren<EnemyAI>());
            Assert.Equal((15f, false, false, false), (boss.transform.position.x, ai.ACTIV, scroller.MoveToTarget, hud.Bossbar.gameObject.activeSelf));

            Pilot(zone.transform.position);
            EngineLoop.Step(Time.fixedDeltaTime);
            // The player's entry locks the scroller onto the zone's x of 10, disables the zone and
            // turns the boss AI on.
            Assert.Equal((true, 10f, false, true), (scroller.MoveToTarget, scroller.TargetPositionX, zone.enabled, ai.ACTIV));
            boss.DoDamage(40, null);
            EngineLoop.Run(0.5f);
            // 40 damage leaves the bar at 0.6, consistent with 100 health, and within half a
            // second the scroller has reached x = 10.
            Assert.Equal((10f, 0.6f, "Kraken", true), (Mathf.Round(scroller.transform.position.x), hud.Bossbar.value, hud.BossName.text, hud.BossName.gameObject.activeSelf));
            boss.DoDamage(100, null);
            EngineLoop.Step(Frame);
            // The kill, through OnBossKilled and ReleasePlayer, frees the scroller and hides the
            // boss, its bar and its name within a frame.
            Assert.False(scroller.MoveToTarget || boss.gameObject.activeSelf || hud.Bossbar.gameObject.activeSelf || hud.BossName.gameObject.activeSelf);
        }

        [Fact]
        public void A_boss_spawned_and_activated_in_one_frame_keeps_its_AI_on_and_its_bar_shown()
        {
            (HUD hud, BossSpawner spawner) = (null, null);
            LoadScene("Lair", () =>
            {
                hud = Hud();
                var template = Add<BossObject>("Kraken", EngineLoop.CreatePrefabRoot("Prefabs").transform);
                (template.activateAllAIs, template.Boss) = (true, Add<GameobjectData>("Body", template.transform, typeof(EnemyAI)));
                (spawner = Add<BossSpawner>("Spawner")).BossTemplate = template;
            });
            spawner.ActivateBoss(); // spawns it first: its Start comes after
            EngineLoop.Run(0.1f);
            Assert.True(spawner.GetComponentInChildren<EnemyAI>().ACTIV && hud.Bossbar.gameObject.activeSelf);
        }

        [Fact]
        public void The_scroller_moves_by_speed_times_modifier_each_fixed_step_brakes_and_accelerates_to_its_bounds_and_follows_the_players_height_once_unlocked()
        {
            AutoScroller scroller = null;
            LoadScene("Rail", () =>
            {
                scroller = Add<AutoScroller>("Scroller");
                (scroller.Speed, scroller.CorrectionSpeed, scroller.TargetPositionY, scroller.AccelerationSpeed, scroller.BrakeSpeed) = (0.1f, 0.5f, 4, 1, 1);
            });
            // One fixed step moves x by Speed × modifier, 0.1 × 1, and y halfway from 0 toward the
            // target of 4 at CorrectionSpeed 0.5, giving (0.1, 2, 0).
            EngineLoop.Step(Time.fixedDeltaTime);
            Assert.Equal(new Vector3(0.1f, 2, 0), scroller.transform.position);
            scroller.Brake = true;
            EngineLoop.Run(0.3f); // at twice its brake speed
            // At 2 per second, 0.3 s would take the modifier from 1 to 0.4, so it stops at its
            // lower bound of 0.5.
            Assert.Equal(0.5f, scroller.SpeedModifier);
            (scroller.Brake, scroller.Accelerate) = (false, true);
            EngineLoop.Run(1f);
            // A second of accelerating brings it to its upper bound of 2.
            Assert.Equal(2f, scroller.SpeedModifier);
            float x = scroller.transform.position.x;
            EngineLoop.Step(Time.fixedDeltaTime);
            // At modifier 2 one fixed step moves x by 0.1 × 2 = 0.2.
            Assert.Equal(x + 0.2f, scroller.transform.position.x, 4);

            Pilot(new Vector3(0, -6, 0));
            scroller.UnlockY = true;
            EngineLoop.Run(0.5f);
            // With UnlockY set, the scroller's height follows the player's y of −6 within half a
            // second.
            Assert.Equal(-6, scroller.transform.position.y, 2);
        }

        [Fact]
        public void The_hit_counter_buff_scales_the_damage_its_holder_takes_counts_each_hit_into_its_scaler_and_effect_and_leaves_when_it_expires()
        {
            (GameobjectData boss, BulletHitCounter counter) = (null, null);
            LoadScene("Armour", () =>
            {
                boss = Add<GameobjectData>("Boss");
                counter = Add<BulletHitCounter>("Counter", EngineLoop.CreatePrefabRoot("Prefabs").transform, typeof(ProceduralDataScaler));
                (counter.BuffIdentifier, counter.Duration, counter.DamageMultiplier) = ("Armour", 1, 0.5f);
                (counter.OnHitEffect, counter.OnHitScaler) = (Add<ParticleSystem>("Sparks", counter.transform), counter.GetComponent<ProceduralDataScaler>());
            });
            // worn is the counter found under the boss after the buff is applied, not the prefab
            // the test configured.
            counter.ApplyInstancedBuff(boss);
            var worn = boss.GetComponentInChildren<BulletHitCounter>();
            EngineLoop.Step(Frame);
            for (int i = 0; i < 3; i++) boss.DoDamage(10, null);
            // Three hits of 10 at the 0.5 multiplier cost 15, leaving 85 of 100 health; each hit
            // raises the hit count and the scaler's value by one and plays the sparks.
            Assert.Equal((85f, 3, 3f, true), (boss.Health, worn.ProjectileHits, worn.OnHitScaler.Value, worn.OnHitEffect.isPlaying));
            EngineLoop.Run(1.1f);
            boss.DoDamage(10, null);
            Assert.Equal(75f, boss.Health);
            // After its one-second duration the buff is gone: the next 10 damage costs the full
            // 10, and worn compares false as a destroyed object.
            Assert.False(worn);
        }

        [Fact]
        public void The_level_music_starts_the_first_song_after_its_delay_at_random_pitches_and_fades_in_to_half_volume()
        {
            (ProceduralLevelGenerator generator, AudioSource[] layers) = (null, null);
            LoadScene("Dimension", () =>
            {
                Add<ModifierEngine>("ModifierEngine");
                (generator = Add<ProceduralLevelGenerator>("Generator")).Seed = "Music";
                // startDelay is a private field, set by reflection to 1 s on the music engine
                // placed under the generator.
                typeof(HODLMusicEngine).GetField("startDelay", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Add<HODLMusicEngine>("Music", generator.transform), 1f);
                var music = Add<SimpleAudioManager.Manager>("Songs");
                music.Songs = new[] { new AudioClip("Theme", 60) };
                layers = new[] { Add<AudioSource>("Drums", music.transform), Add<AudioSource>("Pads", music.transform) };
            });
            generator.GenerateLevel();
            EngineLoop.Run(0.9f);
            Assert.False(layers[0].isPlaying);
            // The song starts after the 1 s delay; at 2.5 s, 1.5 s into a fade that ends at 0.5,
            // each layer sits near 0.25.
            EngineLoop.Run(1.6f); // half of the fade
            Assert.Equal(("Theme", true), (layers[0].clip.name, layers[0].isPlaying));
            // Each layer draws its own pitch in 0.9 to 1.1, so the two differ.
            Assert.NotEqual(layers[0].pitch, layers[1].pitch);
            Assert.All(layers, layer => Assert.InRange(layer.pitch, 0.9f, 1.1f));
            Assert.All(layers, layer => Assert.InRange(layer.volume, 0.23f, 0.27f));
            EngineLoop.Run(2f);
            Assert.Equal((0.5f, 0.5f), (layers[0].volume, layers[1].volume));
        }

        [Fact]
        public void Resting_at_the_save_shrine_on_Aktion_saves_runs_its_sequence_and_heals_the_ship_moved_onto_it_and_leaving_clears_its_prompt()
        {
            (HUD hud, SavePoint shrine, int lit) = (null, null, 0);
            LoadScene("Shrine", () =>
            {
                hud = Hud();
                Add<SaveSystem>("SaveSystem")._CreateNewSave();
                // The shrine is rotated 90 degrees with a 4 × 4 trigger at (3, 2), so the ship at
                // (4, 3) is inside it and at x = 20 outside.
                shrine = Add<SavePoint>("Shrine", null, typeof(BoxCollider2D), typeof(Rigidbody2D));
                (shrine.transform.position, shrine.transform.rotation) = (new Vector3(3, 2, 0), Quaternion.Euler(0, 0, 90));
                (shrine.GetComponent<Rigidbody2D>().isKinematic, shrine.GetComponent<BoxCollider2D>().isTrigger, shrine.GetComponent<BoxCollider2D>().size) = (true, true, new Vector2(4, 4));
                Scenes.Sequence(shrine.gameObject, () => lit++);
            });
            var ship = Pilot(Vector3.zero);
            void FlyTo(float x) { ship.transform.position = new Vector3(x, 3, -2); EngineLoop.Run(0.04f); } // the trigger's stay message
            FlyTo(4);
            // Inside, the prompt shows the shrine's text; leaving hides the info text.
            Assert.Equal("Am Seelenschrein rasten?(F)", hud.InfoText.text);
            FlyTo(20);
            Assert.False(hud.InfoText.gameObject.activeSelf);

            FlyTo(4);
            ship.Health = 40;
            Aktion();
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "savedGames.swag")));
            // Resting writes the save file, runs the shrine's sequence once, moves the ship to the
            // shrine's x and y while keeping its own z of −2, heals it from 40 to 100, copies the
            // shrine's rotation and hides the prompt.
            Assert.Equal((1, new Vector3(3, 2, -2), 100f, false), (lit, ship.transform.position, ship.Health, hud.InfoText.gameObject.activeSelf));
            Assert.Equal(shrine.transform.rotation, ship.transform.rotation);
        }

        [Fact]
        public void An_interaction_zones_prompt_shows_while_the_player_is_inside_and_leaving_without_Aktion_clears_it()
        {
            HUD hud = null;
            LoadScene("Hatch", () =>
            {
                hud = Hud();
                var actions = ScriptableObject.CreateInstance<UnityEngine.InputSystem.InputActionAsset>();
                // Binds Aktion to the F key in a Player map; the expected prompt is the zone's
                // text, two spaces and the bound key in brackets.
                actions.AddActionMap("Player").AddAction("Aktion", "<Keyboard>/f");
                Add<InputManagement>("InputManagement", null, typeof(UnityEngine.InputSystem.PlayerInput)).GetComponent<UnityEngine.InputSystem.PlayerInput>().actions = actions;
                var hatch = Add<InteractionZone>("Hatch", null, typeof(BoxCollider));
                (hatch.InteractionText, hatch.DisableAfterTrigger, hatch.GetComponent<BoxCollider>().isTrigger) = ("Open the hatch", false, true);
            });
            var ship = Pilot(Vector3.zero);
            EngineLoop.Run(0.1f);
            Assert.Equal("Open the hatch  [f]", hud.InfoText.text);
            ship.transform.position = new Vector3(20, 0, 0);
            EngineLoop.Run(0.1f);
            // Leaving empties the info text rather than hiding it.
            Assert.Equal("", hud.InfoText.text);
        }

        [Fact]
        public void Dialogue_triggers_zones_and_hints_show_their_popups_on_the_HUD_and_hide_them_after_their_time_or_voice_on_Aktion_or_on_leaving()
        {
            (HUD hud, DialogTrigger radio, Hint hint) = (null, null, null);
            LoadScene("Dialogues", () =>
            {
                hud = Hud();
                radio = Add<DialogTrigger>("Radio");
                (radio.Message, radio.Key, radio.MessageDuration) = ("Hold on", "radio", 1);
                radio.AlternativeDialogues.Add(new DialogTrigger.DialogEntry { Message = "Incoming!", Key = "alarm", MessageDuration = 1 });
                var zone = Add<DialogZone>("Zone", null, typeof(BoxCollider));
                (zone.transform.position, zone.GetComponent<BoxCollider>().isTrigger) = (new Vector3(10, 0, 0), true);
                (zone.Message, zone.Key, zone.Voice) = ("The gate is open", "gate", new AudioClip("Voice", 0.5f));
                hint = Add<Hint>("Hint");
                (hint.transform.position, hint.Range, hint.Message, hint.Key) = (new Vector3(-10, 0, 0), 2, "Fly on", "hint");
            });
            // Shown gives the dialog text while the panel is active and null while it is hidden;
            // Popup shows a message, checks it, waits the given time and checks that it is gone.
            string Shown() => hud.DialogMessage.gameObject.activeSelf ? hud.DialogMessage.MessageText.text : null;
            void Popup(System.Action show, string message, float seconds)
            {
                show();
                Assert.Equal(message, Shown());
                EngineLoop.Run(seconds);
                Assert.Null(Shown());
            }
            // The radio's message lasts 1 s, so it is gone after 1.05 s; the alternative list has
            // one entry, so its pick is known.
            Popup(radio.StartDialogue, "Hold on", 1.05f);
            Popup(radio.StartRandomAlternateDialogue, "Incoming!", 1.05f);
            var ship = Pilot(new Vector3(10, 0, 0));
            // One fixed step with the ship inside the zone starts its message, which lasts as long
            // as the 0.5 s voice clip.
            Popup(() => EngineLoop.Step(Time.fixedDeltaTime), "The gate is open", 0.55f); // the voice's length

            ship.transform.position = new Vector3(-9, 0, 0);
            EngineLoop.Step(Frame);
            // At x = −9 the ship is within the hint's range of 2 from x = −10: the prompt asks for
            // Aktion and no message shows yet.
            Assert.Equal(("Hinweis lesen? (F)", null), (hud.InfoText.text, Shown()));
            Aktion();
            Assert.Equal("Fly on", Shown());
            Aktion();
            // A second Aktion closes the message again.
            Assert.Null(Shown());
            // With IgnoreInput set the message shows without Aktion, and leaving the range hides
            // it.
            hint.IgnoreInput = true;
            EngineLoop.Step(Frame);
            Assert.Equal("Fly on", Shown());
            ship.transform.position = Vector3.zero;
            EngineLoop.Step(Frame);
            Assert.Null(Shown());
        }

        [Fact]
        public void In_the_first_level_the_ship_rests_at_the_shrine_and_rides_the_scroller_into_the_boss_zone_with_its_boss_music_where_it_kills_the_boss_hidden_since_the_level_start()
        {
            StartInFirstLevel();
            var spawner = Object.FindObjectOfType<BossSpawner>();
            var (guardian, hud, player) = (spawner.BossTemplate.Boss.gameObject, HUD.GetSingleton, GamePlayStatics.CurrentPlayer);
            var music = SimpleAudioManager.Manager.instance.GetComponentInChildren<AudioSource>();
            bool killed = false;
            spawner.OnBossKilled.AddListener(() => killed = true);
            // The guardian's object is still inactive when the player can first interact.
            RunUntil(() => player.Interactible, 30);
            Assert.False(guardian.activeSelf);

            RunUntil(() => hud.Bossbar.gameObject.activeSelf, 60);
            EngineLoop.Run(1f);
            // A second after the boss bar appears, the ship stands at x ≈ 30, y = −40 in the boss
            // zone, and the music has switched to the boss song.
            Assert.Equal((30f, -40f, "Rift Guardian"), (Mathf.Round(player.transform.position.x), player.transform.position.y, music.clip.name));
            RunUntil(() => killed, 20);
            Assert.False(hud.Bossbar.gameObject.activeSelf || hud.BossName.gameObject.activeSelf || guardian.activeSelf || GamePlayStatics.AutoScrollSystem.MoveToTarget);
            // After the kill everything tied to the fight is off and the music is back on the
            // level song.
            Assert.Equal("Dimension", music.clip.name);
            Assert.True(guardian.GetComponentInChildren<BulletHitCounter>(true).ProjectileHits > 0); // its initialisator put on its armour
            // A successful save was logged during the run.
            Assert.Contains(Log, l => l.text == "Savefile sucessfully saved");
        }
    }
}
