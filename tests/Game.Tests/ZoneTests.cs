/*
 * Tests components that react to bodies entering trigger colliders, or to time. These are a
 * spawner with fade and instancing spawn effects, an interval timer, filtered trigger zones with a
 * group, and a check that two objects face each other. Visitors are kinematic rigidbodies with
 * sphere colliders and zones are trigger boxes. Moving a visitor into a zone and stepping one
 * fixed update therefore raises the zone's trigger callbacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ZoneTests : EngineTest
    {
        // A body that flies into the triggers it is moved into, as the player's ship or a rock does.
        static GameObject Visitor(string name, Vector3 position, int layer = 0)
        {
            // Kinematic, so the body moves only when the test sets its position. The layer
            // argument lets a test place it on a layer such as 9.
            var body = Add<Rigidbody>(name, null, typeof(SphereCollider));
            (body.isKinematic, body.gameObject.layer, body.transform.position) = (true, layer, position);
            return body.gameObject;
        }

        static T Zone<T>(string name, Vector3 position) where T : Component
        {
            var zone = Add<T>(name, null, typeof(BoxCollider));
            // Any component type can serve as the zone; its box collider is made a trigger so
            // visitors pass through it.
            zone.GetComponent<BoxCollider>().isTrigger = true;
            zone.transform.position = position;
            return zone;
        }

        [Fact]
        public void A_trigger_spawns_its_children_with_their_spawn_effects_once_and_despawns_them_after_its_time()
        {
            ObjectSpawner spawner = null;
            GameObject chest = null, visitor = null;
            SpawnEffect_Fade ghost = null;
            SpawnEffect_Instantcer summoner = null;
            LoadScene("Room", () =>
            {
                // The spawner acts once when triggered and despawns its children after
                // AutoDeSpawnTime, 3 s.
                spawner = Zone<ObjectSpawner>("Spawner", Vector3.zero);
                (spawner.SpawnOnTrigger, spawner.AutoDeSpawn, spawner.AutoDeSpawnTime) = (true, true, 3f);
                chest = new GameObject("Chest");
                chest.transform.SetParent(spawner.transform);
                // The chest starts inactive and is expected to be shown on spawn.
                chest.SetActive(false);
                ghost = Add<SpawnEffect_Fade>("Ghost", spawner.transform);
                ghost.FadeSpeed = 0.25f;
                Add<SpriteRenderer>("Sprite", ghost.transform);
                summoner = Add<SpawnEffect_Instantcer>("Summoner", spawner.transform, typeof(ParticleSystem));
                (summoner.WaitTime, summoner.MaximumSpawns) = (0.5f, 1);
                // ParticleSystem.main returns a struct whose setters write through to the system,
                // so setting the copy's duration sets the system's to 1 s.
                var main = summoner.GetComponent<ParticleSystem>().main;
                main.duration = 1f;
                // Imp is the summoner's child; the clones counted below carry its name plus
                // "(Clone)" and are expected directly under the spawner.
                new GameObject("Imp").transform.SetParent(summoner.transform);
                visitor = Visitor("Visitor", new Vector3(10, 0, 0));
            });
            // The ghost's sprite is hidden before any trigger.
            var sprite = ghost.GetComponentInChildren<SpriteRenderer>(true);
            Assert.False(sprite.gameObject.activeSelf);

            // Moving the visitor in and stepping one fixed update spawns the chest and disables
            // the spawner's collider, so it cannot trigger again.
            visitor.transform.position = Vector3.zero;
            EngineLoop.Step(Time.fixedDeltaTime);
            Assert.True(chest.activeSelf);
            Assert.False(spawner.GetComponent<Collider>().enabled);
            Assert.True(sprite.gameObject.activeSelf && sprite.color.a < 1f); // fading in
            // With FadeSpeed 0.25, the sprite is expected to be fully opaque 0.1 s later.
            EngineLoop.Run(0.1f);
            Assert.Equal(1f, sprite.color.a);
            // After 1 s more, past WaitTime 0.5, exactly one imp exists.
            EngineLoop.Run(1f);
            Assert.Single(spawner.transform.Cast<Transform>(), t => t.name == "Imp(Clone)");
            summoner.createinstance();
            EngineLoop.Step(Frame);
            Assert.Single(spawner.transform.Cast<Transform>(), t => t.name == "Imp(Clone)"); // at most one spawn: the oldest goes

            // This adds up to one fixed step + 0.1 + 1 + one frame + 2.2, over 3.3 s since the
            // trigger and beyond 3 s. The chest and sprite are hidden again and the sprite is
            // fully transparent.
            EngineLoop.Run(2.2f);
            Assert.False(chest.activeSelf);
            Assert.False(sprite.gameObject.activeSelf);
            Assert.Equal(0f, sprite.color.a);
        }

        [Fact]
        public void A_timer_fires_its_event_at_intervals_of_its_range_with_a_state_that_flips()
        {
            // Equal bounds give a fixed interval of 0.5 s.
            var timer = Add<Timer>("Timer");
            (timer.MinTime, timer.MaxTime) = (0.5f, 0.5f);
            var fired = new List<(float, bool)>();
            timer.OnTime.AddListener(state => fired.Add((Time.time, state)));
            timer.enabled = false;
            timer.enabled = true;

            // 1.26 s covers firings at 0.5 and 1.0 but not at 1.5; the state starts false and
            // flips on each firing.
            EngineLoop.Run(1.26f);

            Assert.Equal(new[] { false, true }, fired.Select(f => f.Item2));
            Assert.Equal(new[] { 0.5f, 1f }, fired.Select(f => f.Item1), new FloatTolerance(0.02f));
        }

        /// <summary>
        /// Treats floats within a tolerance as equal, for comparing sequences of firing times.
        /// </summary>
        class FloatTolerance : IEqualityComparer<float>
        {
            readonly float tolerance;
            public FloatTolerance(float tolerance) => this.tolerance = tolerance;
            public bool Equals(float a, float b) => Mathf.Abs(a - b) <= tolerance;
            /// <summary>
            /// One hash for every value, because values that count as equal can still differ and
            /// must hash alike so the comparison reaches Equals.
            /// </summary>
            public int GetHashCode(float value) => 0;
        }

        [Fact]
        public void Trigger_zones_answer_only_the_player_whitelisted_objects_and_their_layers_and_close_after_their_frames_and_their_group()
        {
            TriggerZone gate = null, list = null, layered = null, brief = null;
            GameObject player = null, rock = null, ghost = null;
            var entered = new List<string>();
            LoadScene("Zones", () =>
            {
                gate = Zone<TriggerZone>("Gate", new Vector3(0, 0, 0));
                gate.PlayerOnly = true;
                list = Zone<TriggerZone>("List", new Vector3(10, 0, 0));
                list.UseWhitelist = true;
                layered = Zone<TriggerZone>("Layered", new Vector3(20, 0, 0));
                // The mask 1 << 9 admits layer 9 only, and the player is placed on that layer.
                layered.CollisionLayer = 1 << 9;
                var group = Add<TriggerZoneGroup>("Group");
                foreach (var zone in new[] { gate, list, layered })
                {
                    zone.transform.SetParent(group.transform);
                    zone.triggerobject_enter.AddListener(() => entered.Add(zone.name));
                }
                // Brief is never visited, yet it is expected to switch itself off after three
                // frames.
                brief = Zone<TriggerZone>("Brief", new Vector3(40, 0, 0));
                (brief.UseDuration, brief.FrameDuration) = (true, 3);
                // The three visitors share x and sit 0.3 apart in y, so they enter each zone
                // together. The rock is on layer 0, is not whitelisted and is not the player.
                player = Visitor("Player", new Vector3(-10, 0, 0), 9);
                player.AddComponent<Player>();
                rock = Visitor("Rock", new Vector3(-10, 0.3f, 0));
                ghost = Visitor("Ghost", new Vector3(-10, -0.3f, 0));
                list.Whitelist.Add(ghost);
            });
            // Moves every visitor to the same x, keeping its y, then steps one fixed update so the
            // trigger callbacks run.
            void MoveTo(float x) { foreach (var v in new[] { player, rock, ghost }) v.transform.position = new Vector3(x, v.transform.position.y, 0); EngineLoop.Step(Time.fixedDeltaTime); }

            MoveTo(0);
            MoveTo(10);
            MoveTo(20);
            // Each zone fires once: gate for the player, list for the whitelisted ghost, and
            // layered for the player on layer 9.
            Assert.Equal(new[] { "Gate", "List", "Layered" }, entered);
            Assert.False(gate.enabled); // closes after its trigger
            Assert.False(brief.enabled); // after its three frames

            var group = gate.GetComponentInParent<TriggerZoneGroup>();
            // Enabling the group is expected to re-enable its zones after a delay: not at once,
            // but within 0.25 s.
            group._EnableGroup();
            Assert.False(gate.enabled);
            EngineLoop.Run(0.25f);
            Assert.True(gate.enabled);
            // Disabling the group takes effect immediately.
            group._DisableGroup();
            Assert.False(gate.enabled);

            var open = Add<TriggerZone>("Open"); // applied by code, and stays open
            open.DisableAfterTrigger = false;
            open.triggerobject_enter.AddListener(() => entered.Add(open.name));
            // ApplyTrigger raises the enter event directly, with no collider and no physics step.
            open.ApplyTrigger(player);
            Assert.Equal("Open", entered.Last());
        }

        [Fact]
        public void Facing_objects_report_once_when_both_turn_to_each_other()
        {
            // The statue is at the origin and the mirror is 10 units along z. Both face +z at
            // first, so only the statue looks at the other.
            var check = Add<ObjectsFaceEach>("Check");
            check.firstObject = new GameObject("Statue").transform;
            check.secondObject = new GameObject("Mirror").transform;
            check.secondObject.position = new Vector3(0, 0, 10);
            int correct = 0;
            check.OnCorrect.AddListener(() => correct++);

            EngineLoop.Step(Frame);
            Assert.False(check.IsCorrect);
            // Turning the mirror 180 degrees about y makes it face -z, toward the statue; two
            // frames are stepped before IsCorrect is expected to be true.
            check.secondObject.rotation = Quaternion.Euler(0, 180, 0);
            EngineLoop.Step(Frame);
            EngineLoop.Step(Frame);
            Assert.True(check.IsCorrect);
            // Turning the statue to face +x breaks the match. OnCorrect has still fired only once,
            // even though the matched state lasted across frames.
            check.firstObject.rotation = Quaternion.Euler(0, 90, 0);
            EngineLoop.Step(Frame);
            Assert.False(check.IsCorrect);
            Assert.Equal(1, correct);
        }
    }
}
