/*
 * Tests the buff prefabs, the trigger zones and the first level's shield and hatch, each driven by
 * fixed steps of EngineLoop. Body and Zone build the physics objects the first two tests share. In
 * the first test, buff templates sit under a prefab root and ApplyInstancedBuff must copy them
 * into the target's children. In the second test, the zones act on bodies that the test moves into
 * them between runs. The third test plays the first level and checks its log, its HUD and the
 * shield meshes.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BuffZoneTests : EngineTest
    {
        // A body with data that flies into the zones it is moved into (kinematic, no gravity).
        static GameobjectData Body(string name, Vector3 position, params System.Type[] components)
        {
            var body = Add<GameobjectData>(name, null, components);
            // The rigidbody lets the zones and auras register the body; gravity is off so the body
            // stays where each test places it.
            var rigidbody = body.gameObject.AddComponent<Rigidbody>();
            (rigidbody.useGravity, body.Manaregeneration_Second, body.transform.position) = (false, 0, position);
            // A radius of 0.5 makes two bodies 0.8 apart overlap (0.5 + 0.5 > 0.8), which the
            // thorns aura in the first test needs to reach the rock.
            body.gameObject.AddComponent<SphereCollider>().radius = 0.5f;
            return body;
        }

        /// <summary>
        /// Builds a trigger box zone, optionally under a parent; the second test hangs the fire
        /// zone under the boss and expects the boss to be spared.
        /// </summary>
        static T Zone<T>(string name, Vector3 position, Transform parent = null) where T : TriggerZone
        {
            var zone = Add<T>(name, parent, typeof(BoxCollider));
            (zone.GetComponent<BoxCollider>().isTrigger, zone.transform.position, zone.DisableAfterTrigger) = (true, position, false);
            return zone;
        }

        [Fact]
        public void Buffs_are_copied_onto_their_target_refresh_when_reapplied_act_while_they_last_and_leave_when_they_expire()
        {
            // The objects are declared outside the LoadScene callback so the asserts can reach
            // them after the scene is built.
            GameobjectData ship = null, rock = null;
            DamageOverTimeBuff burn = null;
            StackedBuff chill = null;
            Invisibility cloak = null;
            DamageAuraBuff thorns = null;
            LoadScene("Arena", () =>
            {
                ship = Body("Ship", Vector3.zero, typeof(ShipController));
                // Kinematic keeps the ship fixed at the origin, so the rock 0.8 above it stays in
                // contact for the aura check.
                ship.GetComponent<Rigidbody>().isKinematic = true;
                var controller = ship.GetComponent<ShipController>();
                controller.speed = 10;
                controller.ColliderRoot = Add<SphereCollider>("Colliders", ship.transform).gameObject;
                Add<MeshRenderer>("Hull", ship.transform);
                rock = Body("Rock", new Vector3(0, 0.8f, 0));
                rock.GetComponent<Rigidbody>().isKinematic = true;
                // The buffs below are templates under a prefab root; the asserts look for their
                // copies among the ship's children, not the templates.
                var prefabs = EngineLoop.CreatePrefabRoot("Buffs").transform;
                burn = Add<DamageOverTimeBuff>("Burn", prefabs);
                (burn.BuffIdentifier, burn.Duration, burn.DamagePerSecond) = ("Burn", 1, 10);
                var haste = Add<SpeedBuff>("Haste", prefabs);
                (haste.BuffIdentifier, haste.Duration) = ("Haste", 0.5f);
                cloak = Add<Invisibility>("Cloak", prefabs);
                (cloak.BuffIdentifier, cloak.Duration) = ("Cloak", 10);
                thorns = Add<DamageAuraBuff>("Thorns", prefabs);
                (thorns.BuffIdentifier, thorns.Duration, thorns.Damage) = ("Thorns", 10, 1);
                // Chill lives on the ship itself and carries haste (duration 0.5) as the buff it
                // applies once 3 stacks are reached.
                chill = Add<StackedBuff>("Chill", ship.transform);
                (chill.Target, chill.BuffToApply, chill.RequiredStacks, chill.ApplyEffect) = (ship, haste, 3, Add<ParticleSystem>("Frost", chill.transform));
            });

            // Burn trace: applied at t=0 and reapplied at t=0.5, so the one-second duration
            // restarts and ends at 1.5. At 1.3 it must still be the same single instance; by 1.7
            // it is gone, after 1.5 s at 10 per second, leaving 100 - 15 = 85 health.
            burn.ApplyInstancedBuff(ship);
            var burning = ship.GetComponentInChildren<DamageOverTimeBuff>();
            EngineLoop.Run(0.5f);
            burn.ApplyInstancedBuff(ship);
            EngineLoop.Run(0.8f);
            Assert.Same(burning, Assert.Single(ship.GetComponentsInChildren<DamageOverTimeBuff>()));
            EngineLoop.Run(0.4f);
            Assert.Empty(ship.GetComponentsInChildren<DamageOverTimeBuff>());
            Assert.Equal(100f - 10 * 1.5f, ship.Health, 0);

            // Exactly the required 3 stacks apply haste, raising speed from 10 to 15 within one
            // fixed step; 0.6 s later the 0.5 s haste has expired and speed is back to 10.
            chill.AddStacks(3);
            EngineLoop.Step(Time.fixedDeltaTime);
            Assert.Equal(15f, ship.GetComponent<ShipController>().speed);
            EngineLoop.Run(0.6f);
            Assert.Equal(10f, ship.GetComponent<ShipController>().speed);

            cloak.ApplyInstancedBuff(ship);
            // MakeInvisible is called on the copied cloak, not the template, and must hide the
            // Hull renderer under the ship.
            ship.GetComponentInChildren<Invisibility>().MakeInvisible();
            Assert.False(ship.GetComponentInChildren<MeshRenderer>().enabled);
            thorns.ApplyInstancedBuff(ship);
            EngineLoop.Run(0.1f);
            // With one point per fixed step over 0.1 s, the range of 4 to 10 points lost leaves
            // room for the step count and for the step in which contact begins.
            Assert.InRange(rock.Health, 90f, 96f); // the aura hurts what touches the ship, a point a fixed step
        }

        [Fact]
        public void Zones_hurt_push_and_speed_up_what_is_in_them_but_spare_their_owner()
        {
            GameobjectData boss = null, ship = null, rock = null;
            DamageZone fire = null;
            BulletScript bullet = null;
            LoadScene("Arena", () =>
            {
                // Fire and crush hang under the boss; wind and slow have no parent.
                boss = Add<GameobjectData>("Boss");
                fire = Zone<DamageZone>("Fire", new Vector3(0, 0, 0), boss.transform);
                (fire.FetchOwner, fire.Damage, fire.SingleHit) = (true, 10, true);
                var crush = Zone<BossCollisionZone>("Crush", new Vector3(10, 0, 0), boss.transform);
                (crush.ShipCollisionDamage, crush.NormalCollisionDamage, crush.SingleHit) = (30, 5, true);
                var wind = Zone<ForceZone>("Wind", new Vector3(20, 0, 0));
                (wind.Force, wind.Spherical) = (50, true);
                var slow = Zone<BulletSpeedZone>("Slow", new Vector3(30, 0, 0));
                slow.ForceMultiplier = 0.5f;
                ship = Body("Ship", new Vector3(0, 0, 0), typeof(ShipController));
                rock = Body("Rock", new Vector3(10, 0, 0));
                // The bullet starts at x = -50, away from every zone, until it is moved into the
                // slow zone.
                bullet = Add<BulletScript>("Bullet", null, typeof(SphereCollider), typeof(Rigidbody));
                (bullet.GetComponent<Rigidbody>().isKinematic, bullet.currentLifetime) = (true, 1000);
                (bullet.GetComponent<SphereCollider>().isTrigger, bullet.moveSpeed, bullet.transform.position) = (true, 10, new Vector3(-50, 0, 0));
            });

            // The ship spawns inside fire: 0.2 s of steps cost it only 10 (one hit), and the boss
            // keeps 100.
            EngineLoop.Run(0.2f);
            Assert.Equal((90f, 100f), (ship.Health, boss.Health)); // one hit only
            ship.transform.position = new Vector3(10, 0, 0);
            // In the crush zone the ship takes the ship damage 30 (90 to 60), while the rock,
            // placed there from the start, takes the normal damage 5 (100 to 95).
            EngineLoop.Run(0.1f);
            Assert.Equal((60f, 95f), (ship.Health, rock.Health)); // ships and others take their own damage
            rock.transform.position = new Vector3(20.5f, 0, 0);
            EngineLoop.Run(0.1f);
            // The rock sits 0.5 to the right of the spherical wind's centre at x = 20, so a
            // positive x velocity means it is pushed outward.
            Assert.True(rock.GetComponent<Rigidbody>().velocity.x > 0); // pushed away from the centre
            bullet.transform.position = new Vector3(30, 0, 0);
            EngineLoop.Step(Time.fixedDeltaTime);
            // One fixed step in the slow zone scales moveSpeed 10 by the multiplier 0.5, giving 5.
            Assert.Equal(5f, bullet.moveSpeed);
        }

        [Fact]
        public void In_the_first_level_the_raised_shield_pays_the_damage_zone_with_mana_and_the_hatch_opens_on_Aktion()
        {
            StartInFirstLevel();
            // Runs the level until the log reports the hatch opening, and fails if that takes more
            // than 30 s.
            RunUntil(() => Log.Exists(l => l.text == "[host] the hatch opens"), 30f);

            Assert.Contains(Log, l => l.text == "[host] through the damage zone: health 100, the shield paid with mana (80 left)");
            Assert.Contains(Log, l => l.text == "[host] the interaction zone shows: \"Open the hatch  [f]\"; pressing Aktion");
            // Once the hatch has opened, the HUD info text must be empty again.
            Assert.Equal("", HUD.GetSingleton.InfoText.text);
            var shield = GamePlayStatics.CurrentPlayer.transform.Find("PROCEDURALROOT").GetComponentsInChildren<MeshRenderer>(true);
            // The shield shows as exactly two renderers under PROCEDURALROOT, including inactive
            // ones, and the first uses the Shield material.
            Assert.Equal((2, "Shield"), (shield.Length, shield[0].sharedMaterial.name)); // the ship's meshes (hull and gem) as the shield
        }
    }
}
