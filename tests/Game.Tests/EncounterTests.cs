/*
 * Plays encounter scenes that involve the player's ship: cameras, a boss intro with its HUD bar,
 * the auto scroller and its indicators, and a timed spawner. Ship builds the player as a level
 * would, with input actions and item slots. The tests then drive simulated mouse, axis and
 * input-action state and step the engine until conditions hold. Most checks use RunUntil with a
 * time limit, so they fail if the expected change does not happen in time.
 */
using PritaRel.Basics;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EncounterTests : EngineTest
    {
        // The player's ship, as a level places it.
        static Transform Ship(Player.MovementMode mode)
        {
            // Player object with an input asset whose Player map holds the Accelerate and Brake
            // actions the scroller indicators react to.
            var ship = new GameObject("Player", typeof(PlayerInput), typeof(GameobjectData));
            var map = (ship.GetComponent<PlayerInput>().actions = ScriptableObject.CreateInstance<InputActionAsset>()).AddActionMap("Player");
            map.AddAction("Accelerate");
            map.AddAction("Brake");
            // One item slot per group, each identified by its own name.
            foreach (var group in "MainCore DefaultAttack DefenseCore DefaultDefense Spell_1 Spell_2".Split(' '))
                Add<ItemSlot>(group, ship.transform).Identifier = group;
            ship.AddComponent<ShipController>();
            ship.AddComponent<Player>().MovementType = mode;
            return ship.transform;
        }

        [Fact]
        public void Cameras_follow_orbit_and_zoom_on_the_player_and_the_button_toggles_first_person()
        {
            Transform orbit = null, free = null, turned = null;
            Camera main = null;
            CameraSystem system = null;
            LoadScene("Cameras", () =>
            {
                // The player sits at (50, 4, 0) for every camera to track.
                Ship(Player.MovementMode.FreeMovement).position = new Vector3(50, 4, 0);
                var follow = Add<FollowPlayer>("MainCamera", null, typeof(Zoom));
                (follow.Offset, follow.lerpSpeed, main) = (new Vector3(0, 0, -30), 0.5f, follow.GetComponent<Camera>());
                (main.orthographic, main.orthographicSize) = (true, 30);
                var rig = Add<RotateAroundTarget>("Orbit", null, typeof(Rigidbody), typeof(Zoom));
                (rig.Distance, rig.collisionoffset, rig.collisionMask, orbit) = (30, 1, ~0, rig.transform);
                (free = Add<Zoom>("Free", null, typeof(Rigidbody)).transform).position = new Vector3(0, 0, -40);
                (turned = Add<Zoom>("Turned", null, typeof(Rigidbody)).transform).rotation = Quaternion.Euler(0, 90, 0); // looks along x
                // A wall at x 60 stands between the player and the orbit camera's path.
                new GameObject("Wall", typeof(BoxCollider)).transform.position = new Vector3(60, 4, 0);
                // All camera bodies are kinematic so physics does not move them.
                foreach (var body in Object.FindObjectsOfType<Rigidbody>()) body.isKinematic = true;
                system = Add<CameraSystem>("CameraSystem");
                (system.ToggleCameraButton, system.FirstPerson) = (Add<Button>("Toggle"), new GameObject("FirstPerson"));
            });
            EngineLoop.Step(Frame); // one fixed step: the axis with an offset snaps to the player, the others lerp
            // Half the way from the origin towards the player gives x 25 and y 2, while z takes
            // the offset of -30 directly.
            Assert.Equal(new Vector3(25, 2, -30), main.transform.position);
            Input.SetAxis("Mouse X", 1);
            EngineLoop.Run(1);
            Assert.InRange(orbit.position.x, 58, 59); // not orbiting yet, and pulled in front of the wall
            // Holding the right mouse button lets the mouse axis orbit the camera until it swings
            // round to the player's front side in z.
            Input.SetMouseButton(1, true);
            RunUntil(() => orbit.position.z < -25);
            Input.SetMouseButton(1, false);

            // One frame of scrolling by 0.1, then six seconds to settle the zoom.
            Input.SetAxis("Mouse ScrollWheel", 0.1f);
            EngineLoop.Step(Frame);
            Input.SetAxis("Mouse ScrollWheel", 0);
            EngineLoop.Run(6);
            // The orthographic size drops from 30 to 25 and the orbit distance from 30 to 25; the
            // free camera moves forward along z, and the turned one moves forward along x.
            Assert.Equal(25, main.orthographicSize, 0.5);
            Assert.Equal(25, Vector3.Distance(orbit.position, new Vector3(50, 4, 0)), 1);
            Assert.InRange(free.position.z, -39.99f, -38);
            Assert.InRange(turned.position.x, 0.01f, 2);

            system.ToggleCameraButton.onClick.Invoke();
            Assert.True(system.FirstPerson.activeSelf); // hidden at start
        }

        [Fact]
        public void The_boss_intro_activates_the_boss_whose_health_the_HUD_bar_shows_until_it_is_killed()
        {
            HUD hud = null;
            BossActivator arena = null;
            bool killed = false;
            LoadScene("BossArena", () =>
            {
                hud = Add<HUD>("HUD");
                (hud.Bossbar, hud.BossName) = (Add<Slider>("Bar", hud.transform), Add<TextMeshProUGUI>("Name", hud.transform));
                // The boss template lives under a prefab root and starts with its AI switched off.
                var boss = Add<EnemyAI>("Boss", EngineLoop.CreatePrefabRoot("Prefabs").transform, typeof(GameobjectData));
                boss.ACTIV = false;
                arena = Add<BossActivator>("Arena", null, typeof(EventSequence), typeof(BossInitialisator));
                (arena.BossName, arena.BossTemplate) = ("Kraken", boss.GetComponent<GameobjectData>());
                arena.OnBossKilled.AddListener(() => killed = true);
                // The intro has a single step, and that step calls ActivateBoss.
                var intro = arena.GetComponent<EventSequence>().TimedEvents = new[] { new TimedEvent { Event = new() } };
                intro[0].Event.AddListener(arena.ActivateBoss);
            });
            // The boss instance is created under the arena, which is where the test looks for it.
            arena.GetComponent<BossInitialisator>().InitializeBoss();
            var boss = arena.GetComponentInChildren<GameobjectData>();
            Assert.True(boss.GetComponent<EnemyAI>().ACTIV);
            // 40 damage leaves 60 health, shown as 0.6 on the bar.
            boss.DoDamage(40, null);
            EngineLoop.Step(Frame);
            Assert.Equal((0.6f, "Kraken", true), (hud.Bossbar.value, hud.BossName.text, hud.Bossbar.gameObject.activeSelf));
            // 100 more damage kills it: the kill event fires, and both the boss and the bar are
            // hidden.
            boss.DoDamage(100, null);
            EngineLoop.Step(Frame);
            Assert.True(killed);
            Assert.False(boss.gameObject.activeSelf || hud.Bossbar.gameObject.activeSelf);
        }

        [Fact]
        public void Braking_and_accelerating_the_auto_scroller_drive_its_indicators_and_a_focus_point_holds_it()
        {
            AutoScroller scroller = null;
            ParticleSystem brake = null, streaks = null;
            LoadScene("Scroller", () =>
            {
                scroller = Add<AutoScroller>("AutoScroller");
                (scroller.Speed, scroller.AccelerationSpeed, scroller.CorrectionSpeed) = (0.1f, 2, 0.2f);
                var ship = Ship(Player.MovementMode.SpaceShooter);
                var indicator = Add<AutoScrollerBrakeIndicator>("Brake", ship, typeof(ParticleSystem), typeof(AudioSource));
                (indicator.BrakeIndicator, indicator.BrakeSound) = (brake = indicator.GetComponent<ParticleSystem>(), indicator.GetComponent<AudioSource>());
                // A speed stage at threshold 1.5 with base rate 20; the curve maps a modifier of 2
                // to a factor of 2, so full acceleration gives a rate of 20 × 2 = 40.
                Add<AutoScrollerSpeedIndicator>("Speed", ship).speedStages.Add(new() { speedThreshold = 1.5f, baseEmissionRate = 20, emissionCurve = AnimationCurve.Linear(1, 1, 2, 2),
                    particleSystem = streaks = Add<ParticleSystem>("Streaks", ship), sound = Add<RandomPitch>("Wind", ship, typeof(AudioSource)) });
            });
            var actions = Object.FindObjectOfType<PlayerInput>().actions;
            // Pressing Brake starts the brake particles within 0.1 seconds, and releasing it stops
            // them within the same time.
            actions["Brake"].Press();
            RunUntil(() => brake.isPlaying, 0.1f);
            actions["Brake"].Release();
            RunUntil(() => !brake.isPlaying, 0.1f);

            actions["Accelerate"].Press();
            RunUntil(() => scroller.SpeedModifier == 2);
            EngineLoop.Step(Frame);
            Assert.True(streaks.isPlaying);
            Assert.Equal(40, streaks.emission.rateOverTime.constantMax);

            // The focus point pulls the scroller back until it stands at x 0.
            Add<AutoScrollerFocusPoint>("Focus").Focus(); // at x 0, behind the scroller
            RunUntil(() => Mathf.Abs(scroller.transform.position.x) < 0.01f);
        }

        [Fact]
        public void A_timed_spawner_cycles_the_spawners_children_and_a_particle_effect_flashes_before_its_children_toggle()
        {
            GameObject first = null, gem = null;
            ParticleSystem flash = null;
            LoadScene("Spawner", () =>
            {
                // The spawner has two children, the plain object First and the effect, which holds
                // the Gem.
                var spawner = Add<ObjectSpawner>("Spawner");
                (first = new GameObject("First")).transform.SetParent(spawner.transform);
                var effect = Add<SpawnEffect_Particle>("Effect", spawner.transform, typeof(ParticleSystem));
                var main = (flash = effect.GetComponent<ParticleSystem>()).main;
                (main.duration, effect.WaitTime) = (0.4f, 0.2f);
                (gem = new GameObject("Gem")).transform.SetParent(effect.transform);
                var timer = Add<Timer_Spawner>("Timer");
                (timer.MinTime, timer.MaxTime, timer.spawner) = (1, 1, spawner);
            });
            RunUntil(() => !first.activeSelf, 2.1f); // the effect's turn: it waits, flashes, shows its gem
            Assert.False(gem.activeSelf || flash.isPlaying);
            // After the wait the flash plays and the gem appears.
            RunUntil(() => gem.activeSelf, 0.5f);
            Assert.True(flash.isPlaying);
            // The next turn brings First back and hides the gem again.
            RunUntil(() => first.activeSelf, 1);
            RunUntil(() => !gem.activeSelf, 0.5f);
        }
    }
}
