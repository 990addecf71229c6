/*
 * Tests the damage helpers on objects placed at exact positions by At: the touch aura and the
 * line-of-sight beam, damage links with capped resists, health-range indicators with the DPS
 * meter, and a decaying wreck with detached smoke and range culling. Each test builds its scene in
 * a LoadScene callback. It then either steps the fixed loop or calls DoDamage directly and checks
 * health, particles, sounds and events.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    public class DamageHelperTests : EngineTest
    {
        /// <summary>
        /// Creates the object with the given components and sets its parent before its world
        /// position. It returns a component of type T that the object already has, such as a
        /// Rigidbody added by the components, or adds one.
        /// </summary>
        static T At<T>(string name, float x, float y, Transform parent = null, params Type[] components) where T : Component
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            go.transform.position = new Vector3(x, y, 0);
            return go.TryGetComponent(out T found) ? found : go.AddComponent<T>();
        }

        [Fact]
        public void An_aura_hurts_what_it_touches_each_step_and_a_beam_hurts_its_target_only_in_clear_sight()
        {
            GameobjectData drone = null, target = null;
            ParticleSystem sparks = null, impact = null;
            AudioSource hum = null;
            GameObject wall = null;
            LoadScene("Arena", () =>
            {
                drone = At<GameobjectData>("Drone", 2, 0);
                At<SphereCollider>("Hull", 2, 0, drone.transform);
                // The aura's own kinematic rigidbody lets its child trigger detect the drone's
                // hull collider.
                var aura = At<DamageAura>("Aura", 2, 0, null, typeof(Rigidbody)); // as DamageAuraBuff makes it
                aura.GetComponent<Rigidbody>().isKinematic = true;
                // The trigger is centred at x = 2.5, half a unit from the drone's hull at x = 2,
                // so the two overlap from the first step.
                At<SphereCollider>("AuraCollider", 2.5f, 0, aura.transform).isTrigger = true;
                aura.CollisionEffect = sparks = At<ParticleSystem>("Sparks", 0, 0);
                aura.CollisionSound = At<RandomPitch>("Hum", 0, 0, null, typeof(AudioSource));
                hum = aura.CollisionSound.Audio;
                // The clip is only needed so the hum can play.
                hum.clip = new AudioClip("hum", 1);

                target = At<GameobjectData>("Target", 10, 10, null, typeof(SphereCollider));
                var beam = At<DamageRaycaster>("Turret", 0, 10);
                (beam.Targets, beam.Damage, beam.CollisionMask) = (new[] { target }, 5, ~0);
                beam.ImpactEffect = impact = At<ParticleSystem>("Impact", 0, 0);
                wall = At<BoxCollider>("Wall", 5, 10).gameObject;
                // The wall starts off, so the beam has clear sight for the first three steps.
                wall.SetActive(false);
            });

            for (int i = 0; i < 3; i++) EngineLoop.Step(Time.fixedDeltaTime);
            Assert.Equal(94, drone.Health); // the trigger's enter step does no damage, each stay step 3
            // The aura's sparks hold 6 particles after the three steps, placed at the drone.
            Assert.Equal(6, sparks.particleCount);
            Assert.Equal(new Vector3(2, 0, 0), sparks.transform.position);
            Assert.True(hum.isPlaying);
            // The beam hits on each of the three steps: 3 × 5 = 15, leaving 85.
            Assert.Equal(85, target.Health);
            // The impact effect sits where the ray meets the target's sphere, whose radius is 0.5:
            // 10 - 0.5 = 9.5.
            Assert.Equal(new Vector3(9.5f, 10, 0), impact.transform.position);
            Assert.True(impact.isPlaying);

            wall.SetActive(true);
            EngineLoop.Step(Time.fixedDeltaTime);
            // With the wall between turret and target, the step does no damage and the impact
            // effect stops.
            Assert.Equal(85, target.Health);
            Assert.False(impact.isPlaying);
        }

        [Fact]
        public void Linked_damage_reaches_each_receiver_through_its_resists_which_stop_at_75_percent()
        {
            GameobjectData core = null, shield = null, hull = null;
            LoadScene("Arena", () =>
            {
                core = At<GameobjectData>("Core", 0, 0);
                shield = At<GameobjectData>("Shield", 1, 0);
                hull = At<GameobjectData>("Hull", 2, 0);
                // Only the core carries the link, so damage to the core is passed to the shield
                // and the hull, but not the other way round.
                core.gameObject.AddComponent<DamageLink>().Reciever.AddRange(new[] { shield, hull });
            });
            DamageResist.AddResist(ElementType.Fire, shield, 60);
            // Fire resists of 60 + 40 would be 100; the stored total stops at 75.
            DamageResist.AddResist(ElementType.Fire, shield, 40);
            GameobjectData victim = null;
            core.OnDamaged += e => victim = e.Victim;

            core.DoDamage(40, null, ElementType.Fire);
            // 40 fire damage: the core and the hull take it all (100 to 60), while the shield
            // takes 25 % of it (10, so 90).
            Assert.Equal((60f, 90f, 60f), (core.Health, shield.Health, hull.Health));
            // The damage event on the core names the core as its victim.
            Assert.Same(core, victim);

            DamageResist.RemoveResist(ElementType.Fire, shield, 25);
            shield.DoDamage(40, null, ElementType.Fire);
            // Removing 25 from the capped 75 leaves 50 %, so 40 fire costs the shield 20 (90 to
            // 70).
            Assert.Equal(70, shield.Health);
            shield.DoDamage(20, null, ElementType.Ice);
            // The shield has no ice resist, so 20 ice costs the full 20.
            Assert.Equal(50, shield.Health);
        }

        [Fact]
        public void Health_ranges_switch_their_indicators_and_the_DPS_meter_shows_each_3_seconds_damage()
        {
            GameobjectData boss = null;
            ParticleSystem smoke = null;
            TextMeshProUGUI text = null;
            int entered = 0, left = 0;
            LoadScene("Arena", () =>
            {
                boss = At<GameobjectData>("Boss", 0, 0);
                // The entry is active while health stays between 0 and 50 % of the maximum.
                var low = new DamageIndicator.DamageIndicatorEntry
                {
                    IndicatorEffect = smoke = At<ParticleSystem>("Smoke", 0, 0, boss.transform),
                    HPRange = new Vector2(0, 0.5f), IsPercentage = true,
                    OnBecomeActive = new UnityEvent(), OnBecomeInActive = new UnityEvent(),
                };
                low.OnBecomeActive.AddListener(() => entered++);
                low.OnBecomeInActive.AddListener(() => left++);
                var indicator = boss.gameObject.AddComponent<DamageIndicator>();
                (indicator.Data, indicator.DamageIndicators) = (boss, new[] { low });
                var meter = boss.gameObject.AddComponent<MeasureDPS>();
                (meter.data, meter.DPSIndicator) = (boss, text = At<TextMeshProUGUI>("DPS", 0, 0));
            });

            boss.DoDamage(30, null);
            // At 70 % health the entry is not active yet.
            Assert.Equal(0, entered);
            boss.DoDamage(30, null);
            boss.DoDamage(10, null);
            Assert.True(smoke.isPlaying);
            // 100 to 70 to 40 enters the range and 30 stays in it, so the enter event fires once,
            // not on each hit.
            Assert.Equal((1, 0), (entered, left));
            boss._HealFull();
            Assert.False(smoke.isPlaying);
            // A full heal leaves the range, which stops the smoke and fires the leave event.
            Assert.Equal((1, 1), (entered, left));

            RunUntil(() => text.text != "", 4f);
            // The meter first shows a value at about 3 s of fixed time.
            Assert.Equal(3, Time.fixedTime, 1);
            Assert.Equal(70 / Time.fixedTime, float.Parse(text.text.Substring("DPS: ".Length)), 3); // over the steps since Start
            // With no damage in the next 3 seconds, the meter falls back to 0.
            RunUntil(() => text.text == "DPS: 0", 3.1f);
        }

        [Fact]
        public void A_decaying_wreck_dies_after_a_random_time_its_smoke_dies_out_alone_and_far_children_are_culled()
        {
            GameobjectData wreck = null;
            ParticleSystem smoke = null;
            GameObject near = null, far = null;
            LoadScene("Arena", () =>
            {
                wreck = At<GameobjectData>("Wreck", 0, 0, null, typeof(DecayAway));
                (wreck.GetComponent<DecayAway>().Timemin, wreck.GetComponent<DecayAway>().Timemax) = (1, 2);
                smoke = At<ParticleDetacher>("Smoke", 0, 0, wreck.transform).GetComponent<ParticleSystem>();
                var field = At<DestroyChildrenOutOfRange>("Field", 50, 0);
                near = At<Transform>("Near", 55, 0, field.transform).gameObject;
                far = At<Transform>("Far", 61, 0, field.transform).gameObject;
            });
            Assert.True(near.activeSelf);
            // The culling is already done before the first assert: Near, 5 units from the field,
            // stays active, and Far, 11 units away, is deactivated.
            Assert.False(far.activeSelf);

            smoke.Play();
            smoke.Emit(3);
            RunUntil(() => !wreck.gameObject.activeSelf, 3f);
            // The upper bound of 2.1 leaves one step of slack over Timemax.
            Assert.InRange(Time.time, 1f, 2.1f);
            Assert.False(wreck.Alive);
            Assert.Null(smoke.transform.parent);
            Assert.Equal((0f, 0, false), (smoke.emission.rateOverTime.constantMax, smoke.emission.burstCount, smoke.main.loop));
            // Once the wreck dies, the smoke has no parent, no emission rate, no bursts and no
            // looping, but it keeps the 3 particles it already emitted.
            Assert.Equal(3, smoke.particleCount);

            RunUntil(() => !smoke, 20f); // its particles live 5 s, then it waits out its DeathDelay
            // Unity's overloaded comparison makes a destroyed smoke object test as false, which
            // ends the run only after more than 15 s.
            Assert.True(Time.time > 15);
        }
    }
}
