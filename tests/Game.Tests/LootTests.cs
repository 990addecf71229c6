/*
 * Covers what surrounds enemy ships: drops on death, difficulty-driven modifiers, pickups the
 * player ship flies into, and a run of the first level. Each test builds a small scene with
 * LoadScene, wiring components and prefab roots by hand. It then drives the scene through damage
 * calls, ModifierEngine methods or EngineLoop steps and reads the results back from scene objects
 * and static roots. Collection is observed through the static ItemCollectible.OnCollectEvent and a
 * tracker's own event.
 */
using System.Collections.Generic;
using System.Linq;
using PritaRel.Basics;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LootTests : EngineTest
    {
        [Fact]
        public void A_killed_drone_drops_one_item_from_its_shuffled_table_at_its_place_under_the_dynamic_objects_root()
        {
            LoadScene("Loot", () =>
            {
                // The fixed seed makes the shuffled drop tables repeat the same picks on every
                // run.
                Random.InitState(7);
                Add<DynamicGameObjectsRoot>("DynamicObjects");
                // The template sits under a prefab root; only its eight copies at x = 0 to 7 are
                // expected to produce drops.
                var drone = Add<ItemDrop>("Drone", EngineLoop.CreatePrefabRoot("Prefabs").transform, typeof(GameobjectData));
                foreach (var (loot, chance) in new[] { ("Scrap", 100), ("Gem", 100), ("Core", 0) })
                    drone.DropTable.Add(new ItemDrop.ItemDropEntry { Object = Add<SphereCollider>(loot, drone.transform).gameObject, Probability = chance });
                for (int i = 0; i < 8; i++) Object.Instantiate(drone, new Vector3(i, 0, 0), Quaternion.identity);
                var husk = Add<ItemDrop>("Husk", null, typeof(GameobjectData)); // its table holds nothing that can drop
                husk.DropTable.Add(new ItemDrop.ItemDropEntry { Object = Add<SphereCollider>("Dust", husk.transform).gameObject });
            });

            // 1000 damage kills every active GameobjectData, the husk included; the drops are
            // looked for after one frame.
            foreach (var drone in Object.FindObjectsOfType<GameobjectData>()) drone.DoDamage(1000, null);
            EngineLoop.Step(Frame);
            var drops = DynamicGameObjectsRoot.ROOT.Cast<Transform>().ToList();
            Assert.Equal(Enumerable.Range(0, 8).Select(i => (float)i), drops.Select(d => d.position.x).OrderBy(x => x));
            // Both names turning up shows the pick varies across drones rather than always taking
            // the first entry.
            Assert.Equal(new[] { "Gem(Clone)", "Scrap(Clone)" }, drops.Select(d => d.name).Distinct().OrderBy(n => n));
        }

        [Fact]
        public void The_difficulty_picks_the_modifiers_in_its_window_that_toughen_rearm_and_resist_enemy_ships_and_raise_the_spawn_density()
        {
            ModifierEngine engine = null;
            ProceduralGameBalancerTarget drone = null;
            ProceduralLevelGenerator level = null;
            var laser = ScriptableObject.CreateInstance<BasicItem>();
            laser.itemType = ItemType.Cores;
            LoadScene("Modifiers", () =>
            {
                engine = Add<ModifierEngine>("ModifierEngine");
                // Adds each difficulty modifier as a child of the engine object, named after its
                // type.
                T Mod<T>() where T : Component => Add<T>(typeof(T).Name, engine.transform);
                Mod<DifficultyModifier_Health>();
                Mod<DifficultyModifier_Resistance>();
                Mod<DifficultyModifier_RandomAttacks>().AttackItemList = new[] { laser };
                Mod<DifficultyModifier_BulletModifier>().ModifierList = new[] { Add<BulletLauncherModifier>("Rapid", EngineLoop.CreatePrefabRoot("Prefabs").transform) };
                Mod<DifficultyModifier_HealthRegen>().RequiredDifficultyMinMax = new Vector2Int(1, 90);
                Mod<DifficultyModifier_IncreaseSpawns>();

                drone = Add<ProceduralGameBalancerTarget>("Drone", null, typeof(GameobjectData), typeof(EnemyAI));
                drone.GetComponent<GameobjectData>().Classifier = GameobjectData.ObjectClassifier.SmallShip;
                // The main core slot holds a copy of the laser; as child 0 of the drone it is also
                // where the cannon is placed.
                Add<ItemSlot>("MainCore", drone.transform).InitialItem = Object.Instantiate(laser);
                Add<BulletLauncherController>("Cannon", drone.transform.GetChild(0));
                level = Add<ProceduralLevelGenerator>("Level");
                Add<ProceduralLevelElement_Objects>("Swarms", level.transform).Prefabs = new() { drone.gameObject };
            });

            // Difficulty 100 is passed to InitializeModifiers.
            engine.InitializeModifiers(100); // every probability reaches 100 %
            Assert.Equal(4, engine.activeObjectModifiers.Count); // not the regeneration: outside its window
            // IncreaseSpawns is counted among the four active object modifiers, yet its effect
            // appears here on the level, as density 100 to 300 on the swarm element.
            engine.ApplyLevelModifiers(level);
            var swarms = level.GetComponentInChildren<HODLLevelElement>();
            Assert.Equal((100f, 300f), (swarms.DensityMin, swarms.DensityMax));

            engine.ApplyObjectModifier(drone);
            var (data, gun) = (drone.data, drone.GetComponentInChildren<ItemSlot>());
            // A range rather than a value: the Health modifier leaves health somewhere from 101 to
            // 103.
            Assert.InRange(data.Health, 101f, 103f);
            data.DoDamage(10, null);
            // For example, 10 damage with 75 % resistance removes 2.5 health.
            Assert.Equal(2.5f, data.MaxHealth - data.Health, 3); // resistance capped at 75 %
            // The random-attacks modifier put the laser in the slot, and the slot found now sits
            // under a clone of the Rapid modifier.
            Assert.Equal((laser, "Rapid(Clone)"), (gun.Item, gun.transform.parent.name));
        }

        [Fact]
        public void The_ship_picks_up_items_and_power_ups_by_flying_into_them_and_the_tracker_reports_when_all_items_are_collected()
        {
            GameobjectData ship = null;
            Component[] stops = null;
            var log = new List<string>();
            var item = ScriptableObject.CreateInstance<BasicItem>();
            (item.itemName, item.itemIcon) = ("Relic", new Sprite());
            LoadScene("Pickups", () =>
            {
                // A kinematic Rigidbody and a sphere collider let a ship moved by its transform
                // set off the pickup triggers in a fixed step.
                ship = Add<GameobjectData>("Ship", null, typeof(SphereCollider), typeof(Rigidbody));
                ship.GetComponent<Rigidbody>().isKinematic = true;
                ship.gameObject.AddComponent<ShipController>();
                ship.gameObject.AddComponent<Player>().MovementType = Player.MovementMode.FreeMovement;
                Add<HUD>("HUD");
                var prefabs = EngineLoop.CreatePrefabRoot("Prefabs").transform;
                var effect = Add<PickupEffect>("PickupEffect", prefabs);
                (effect.Speed, effect.LifeTime, effect.FollowTarget) = (0.5f, 100, true);
                Add<ParticleDetacher>("Sparks", effect.transform, typeof(ParticleSystem));
                var relic = Add<ItemCollectible>("Relic", prefabs);
                (relic.PickupEffect, relic.GetComponent<ItemSlot>().InitialItem) = (effect.gameObject, item);
                var tracker = Add<CollectibleTracker>("Relics");
                tracker.OnCollectEvent.AddListener(() => log.Add("all"));
                var buff = Add<BuffPowerUp>("Buff");
                var boost = Add<BasicBuff>("Boost", prefabs);
                (boost.BuffIdentifier, boost.Duration, buff.BuffToApply) = ("Boost", 5, boost);
                // The seven stops are listed in flight order and placed 5 units apart on x, from x
                // = 5.
                stops = new Component[] { Object.Instantiate(relic, tracker.transform), Object.Instantiate(relic, tracker.transform),
                    Add<FullHeal>("Heal"), Add<IncreaseLife>("Life"), Add<IncreaseManaReg>("Mana"), Add<SpeedUp>("Speed"), buff };
                ((ItemCollectible)stops[1]).PickupEffect = null; // one without a pickup effect
                for (int i = 0; i < stops.Length; i++)
                    (stops[i].transform.position, stops[i].gameObject.AddComponent<SphereCollider>().isTrigger) = (new Vector3(5 * i + 5, 0, 0), true);
            });
            // Puts the ship 0.9 units short of stop i on x and runs one fixed step so the trigger
            // fires; for stop 0 at x = 5 the ship stands at 4.1.
            void FlyInto(int i)
            {
                ship.transform.position = stops[i].transform.position - new Vector3(0.9f, 0, 0);
                EngineLoop.Step(Time.fixedDeltaTime);
            }
            ItemCollectible.OnCollectEvent += (i, player) => log.Add(i.itemName + "@" + player.name);

            // The 50 damage lets FullHeal be checked later by health returning to 100.
            ship.DoDamage(50, null);
            FlyInto(0);
            var sparks = GameObject.Find("Sparks").transform;
            // The effect follows the ship, and its Sparks child loses its parent when the effect
            // arrives; the wait is capped at 0.5 s.
            RunUntil(() => !sparks.parent, 0.5f);
            Assert.Equal(4.1f, sparks.position.x, 2); // detached where the effect reached the ship
            FlyInto(1);
            CollectibleTracker.UpdateCollectibleTrack(); // another collectible, elsewhere
            Assert.Equal(new[] { "Relic@Ship", "Relic@Ship", "all" }, log);

            for (int i = 2; i < stops.Length; i++) FlyInto(i);
            // Health 100 comes from FullHeal, max health 105 from IncreaseLife, regeneration 15
            // per second from IncreaseManaReg, and speed 202 from SpeedUp.
            Assert.Equal((100f, 105f, 15f, 202f), (ship.Health, ship.MaxHealth, ship.Manaregeneration_Second, ship.GetComponent<ShipController>().speed));
            // The buff power-up leaves a BasicBuff under the ship, bound to the ship's
            // GameobjectData.
            Assert.Same(ship, ship.GetComponentInChildren<BasicBuff>().Data);
            // Each pickup deactivates its own object once taken.
            Assert.All(stops, stop => Assert.False(stop.gameObject.activeSelf));
        }

        [Fact]
        public void In_the_first_level_the_drones_carry_the_difficultys_modifiers_and_the_ship_picks_up_their_scrap_and_heal_drops()
        {
            StartInFirstLevel();
            var player = GameObject.Find("Player").GetComponent<GameobjectData>();
            string collected = null;
            ItemCollectible.OnCollectEvent += (item, _) => collected = item.itemName;
            RunUntil(() => Object.FindObjectsOfType<EnemyAI>().Length > 1, 25f);
            EngineLoop.Step(Frame); // the generator balances them
            // Balanced enemies are expected to have max health between 36 and 42.
            Assert.All(Object.FindObjectsOfType<EnemyAI>(), ai => Assert.InRange(ai.GetComponent<GameobjectData>().MaxHealth, 36f, 42f));

            RunUntil(() => player.Health < 100, 10f);
            var loot = DynamicGameObjectsRoot.ROOT;
            // Waits up to 30 s until an item has been collected and every drop under the dynamic
            // root is inactive.
            RunUntil(() => collected != null && loot.Cast<Transform>().All(drop => !drop.gameObject.activeSelf), 30f);
            Assert.Equal("Scrap Plating", collected);
            Assert.Equal(new[] { "HealDrop(Clone)", "ScrapDrop(Clone)" }, loot.Cast<Transform>().Select(d => d.name).Distinct().OrderBy(n => n));
            // By then a heal drop has restored the damage that pushed health below 100.
            Assert.Equal(player.MaxHealth, player.Health);
        }
    }
}
