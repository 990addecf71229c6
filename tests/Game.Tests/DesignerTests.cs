/*
 * Drives the designer-facing helper components through scripted input and checks the order of what
 * they fire. Every helper reports through UnityEvents built by Note, which append a label to one
 * shared list. The final assertions therefore check both the outcome and the firing order across
 * the sequence, counter, branch and code-lock helpers. Other tests in the file build scenes with
 * LoadScene and then advance the engine loop by a set time, asserting state between steps: a boss
 * module gated by priority and health, and a workshop of spawners, a socket switch, a gem weapon
 * and fracturing glass.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using Sollevik.Core.LMS;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DesignerTests : EngineTest
    {
        /// <summary>
        /// Shared log of labels in the order their events fired; a test's expected list reads
        /// straight off it.
        /// </summary>
        readonly List<string> events = new List<string>();

        /// <summary>
        /// Builds a fresh event whose only listener logs the given text, so one label can stand for
        /// one hook without sharing listeners between hooks.
        /// </summary>
        UnityEvent Note(string text)
        {
            var e = new UnityEvent();
            e.AddListener(() => events.Add(text));
            return e;
        }

        [Fact]
        public void Event_helpers_run_pause_and_abort_sequences_count_branch_check_codes_and_measure_distances()
        {
            var sequence = Add<EventSequence>("Sequence");
            // Three steps half a second apart; the log expects only "a" and "b" from it, because
            // the abort comes before "c" gets its turn.
            sequence.TimedEvents = new[] { "a", "b", "c" }.Select(t => new TimedEvent { Event = Note(t), TImeUntilNextEvent = 0.5f }).ToArray();
            sequence.AbortEvents = new[] { Note("aborted") };
            sequence._Startsequence();
            sequence._PauseSequence();
            EngineLoop.Run(1f);
            sequence._ResumeSequence();
            EngineLoop.Run(0.3f);
            // Aborting logs "aborted" through AbortEvents; the following second of running shows
            // nothing else from this sequence fires afterwards.
            sequence._Abortsequence();
            EngineLoop.Run(1f);
            var twice = Add<EventSequence>("Twice"); // started again while it runs: the abort stops both runs
            (twice.TimedEvents, twice.AbortEvents) = (new[] { new TimedEvent { Event = Note("x"), TImeUntilNextEvent = 0.5f }, new TimedEvent { Event = Note("y") } }, new UnityEvent[0]);
            twice._Startsequence();
            twice._Startsequence();
            twice._Abortsequence();
            EngineLoop.Run(1f);

            // Counter with target 3: its start sees 0 and fires "lesser", Add(2) reaches 2 and
            // fires "lesser" again, and Add(1) reaches 3 and fires "exact".
            var counter = Add<Counter>("Counter");
            (counter.TargetValue, counter.OnExact, counter.OnLesser) = (3, Note("exact"), Note("lesser"));
            EngineLoop.Step(Frame); // its start checks the initial value
            counter.Add(2);
            counter.Add(1);
            var branch = Add<Brachner>("Branch");
            (branch.Value, branch.OnValue_0, branch.OnValue_1, branch.OnValue_2, branch.OnValue_4) = (1, Note("0"), Note("1"), Note("2"), Note("4"));
            // With Value 1, TriggerLesserEqual fires the hooks for 0 and 1 in that order;
            // TriggerBranch(4) then fires only "4".
            branch.TriggerLesserEqual();
            branch.TriggerBranch(4);
            var code = Add<CodeSequence>("Lock");
            (code.CorrectEntry, code.ignoreOrder, code.OnCorrect, code.OnWrong) = (new[] { 1, 2, 3 }, false, Note("open"), Note("wrong"));
            // The first three digits 1, 3, 2 are a wrong entry in ordered mode and fire "wrong";
            // the next three match 1, 2, 3 and fire "open".
            foreach (var digit in new[] { 1, 3, 2, 1, 2, 3 }) code.AddValue(digit);
            var radar = Add<DistanceMeasurement>("Radar");
            radar.targets = new[] { new GameObject("Blip").transform };
            radar.targets[0].position = new Vector3(25, 0, 0);
            float measured = 0;
            radar.OnMeasure.AddListener(v => measured = v);
            // A single fixed step is enough for the radar to report its distance value through
            // OnMeasure.
            EngineLoop.Step(Time.fixedDeltaTime);

            Assert.Equal(new[] { "a", "b", "aborted", "x", "x", "lesser", "lesser", "exact", "0", "1", "4", "wrong", "open" }, events);
            Assert.Equal(0.75f, measured);
        }

        [Fact]
        public void A_boss_module_runs_by_its_priority_and_health_state_and_shows_its_health_on_the_HUD_bar()
        {
            HUD hud = null;
            AI_Boss boss = null;
            LoadScene("Lair", () =>
            {
                hud = Add<HUD>("HUD");
                (hud.Bossbar, hud.BossName) = (Add<Slider>("Bar", hud.transform), Add<TextMeshProUGUI>("Name", hud.transform));
                boss = Add<AI_Boss>("Kraken", null, typeof(GameobjectData));
                (boss.BossName, boss.RequiredPriority, boss.RequiredHealthState) = ("Kraken", AI_Priority.Idle, AI_HPState.HalfLife);
            });
            var data = boss.GetComponent<GameobjectData>();
            data.Manaregeneration_Second = 0;

            // Health starts outside the HalfLife state the module requires, so it stays off until
            // Health drops to 60.
            EngineLoop.Run(0.1f);
            Assert.False(boss.IsActive);
            data.Health = 60;
            EngineLoop.Run(0.1f);
            Assert.True(boss.IsActive);
            // The bar shows 0.6 for health 60, the name comes from BossName, and the bar is shown
            // while the module runs.
            Assert.Equal((0.6f, "Kraken", true), (hud.Bossbar.value, hud.BossName.text, hud.Bossbar.gameObject.activeSelf));
            boss.SetPriority(AI_Priority.AlwaysInactive);
            EngineLoop.Run(0.1f);
            Assert.False(boss.IsActive);
            // Disabling the component hides the bar at once, without another frame.
            boss.enabled = false;
            Assert.False(hud.Bossbar.gameObject.activeSelf);
        }

        [Fact]
        public void Spawners_sockets_legacy_gem_weapons_and_collision_damage_pieces_act_as_set()
        {
            SpellSpawner spawner = null;
            Schalter_Slot socket = null;
            Rigidbody2D block = null;
            AttackGemstone gem = null;
            FractureController fracture = null;
            GameobjectData wall = null;
            LoadScene("Workshop", () =>
            {
                spawner = Add<SpellSpawner>("Spawner");
                (spawner.ObjectsToSpawn, spawner.SpawnCountMin, spawner.SpawnCountMax) = (new List<GameObject> { new GameObject("Wisp") }, 2, 3);
                // Two spawn points, at x 0 and 10, under the spawner.
                foreach (var x in new[] { 0f, 10f }) Add<SpawnPoint>("Point", spawner.transform).transform.localPosition = new Vector3(x, 0, 0);
                socket = Add<Schalter_Slot>("Socket", null, typeof(CircleCollider2D), typeof(Schalter), typeof(AudioSource));
                (socket.AllowedTag, socket.SnapSpeed, socket.GetComponent<CircleCollider2D>().isTrigger) = ("Key", 0.5f, true);
                socket.GetComponent<Schalter>().OnActivate = Note("switched");
                // The kinematic key sits inside the socket's trigger and carries the tag the
                // socket allows.
                block = Add<Rigidbody2D>("Key", null, typeof(CircleCollider2D));
                (block.isKinematic, block.tag, block.transform.position) = (true, "Key", new Vector3(0.6f, 0, 0));
                new GameObject("BulletManager").AddComponent<BulletPoolmanager>().root = new GameObject("Bullets");
                // The shot is a pooled template whose container names it as its own prefab; it is
                // deactivated so it only serves as the launcher's bullet.
                var shot = Add<BulletScript>("Shot", null, typeof(SphereCollider));
                (shot.Lifetime, shot.Container) = (100, ScriptableObject.CreateInstance<BulletContainer>());
                shot.Container.OriginalBulletPrefab = shot;
                shot.gameObject.SetActive(false);
                gem = Add<AttackGemstone>("Gem", null, typeof(GameobjectData), typeof(BulletLauncher));
                gem.GetComponent<BulletLauncher>().Bullet = shot;
                fracture = Add<FractureController>("Glass", null, typeof(Fracture), typeof(MeshPieceAttachment_CollisionDamage));
                fracture.frakturer = fracture.GetComponent<Fracture>();
                fracture.GetComponent<MeshPieceAttachment_CollisionDamage>().Damage = 4;
                wall = Add<GameobjectData>("Wall", null, typeof(BoxCollider));
                wall.transform.position = new Vector3(50, -5, 0);
                wall.GetComponent<BoxCollider>().size = new Vector3(20, 1, 20);
            });

            spawner._SpawnInstant();
            // SpawnCountMin 2 and SpawnCountMax 3 still give exactly two spawned objects under
            // each point.
            Assert.Equal(new[] { 2, 2 }, spawner.GetComponentsInChildren<SpawnPoint>().Select(p => p.transform.childCount));
            EngineLoop.Run(0.2f);
            Assert.Equal(new[] { "switched" }, events); // the key is pulled into the socket
            Assert.True(socket.GetComponent<Schalter>().State);
            Object.Destroy(block.gameObject); // no exit for a destroyed collider: the switch stays on
            EngineLoop.Run(0.1f);
            Assert.True(socket.GetComponent<Schalter>().State);
            Assert.DoesNotContain(Log, l => l.type == LogType.Exception);

            // Holding Fire1 for 0.55 seconds lets the gem fire twice.
            Input.SetButton("Fire1", true);
            EngineLoop.Run(0.55f);
            Assert.Equal(2, Object.FindObjectsOfType<BulletScript>().Length); // a shot every half second

            // The wall is 1 unit thick around y -5, so its top is at -4.5, just under the glass at
            // -4.
            fracture.transform.position = new Vector3(50, -4, 0);
            fracture.Activate();
            fracture.Die();
            var pieces = Object.FindObjectsOfType<CollisionDamage>(); // flying free of the fragment root
            // Eight pieces are expected from the fracture.
            Assert.Equal(8, pieces.Length);
            foreach (var piece in pieces) piece.gameObject.AddComponent<GameobjectData>();
            EngineLoop.Run(1f); // the pieces fall onto the wall and hurt themselves
            // At least one piece must have lost health from landing on the wall.
            Assert.Contains(pieces, p => p.GetComponent<GameobjectData>().Health <= 96);
        }
    }
}
