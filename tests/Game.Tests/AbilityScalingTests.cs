using System.Text;
using UnityEngine;
using Xunit;
using Kind = ProceduralAbilityType;
using Mode = AI_AttackElement.AttackActivationPattern;

namespace Game.Tests
{
    public class AbilityScalingTests : EngineTest
    {
        /// <summary>
        /// Writes '+' on activation and '-' on deactivation into the same log as the timed events,
        /// so spell toggles interleave with them in order; Log must be assigned before any
        /// activation or Append throws on null.
        /// </summary>
        class Spell : BasicAbility
        {
            public StringBuilder Log;
            public override void ActivateAbility() => Log.Append('+');
            public override void DeactivateAbility() => Log.Append('-');
        }

        /// <summary>
        /// xUnit creates a fresh test-class instance for each test, so each test starts with an
        /// empty log.
        /// </summary>
        readonly StringBuilder log = new();

        // An enemy ship with the named item slots; its brain runs the module each fixed step.
        static T Enemy<T>(params string[] slots) where T : AI_Base
        {
            // The ship is a root object carrying GameobjectData and ShipController; Permanent
            // priority keeps the module on from the start, and the tests switch it with
            // SetPriority.
            var enemy = Add<T>("Enemy", null, typeof(GameobjectData), typeof(ShipController));
            enemy.RequiredPriority = AI_Priority.Permanent;
            // Slots become direct children in the order given, which is why the tests reach them
            // with GetChild(0) and GetChild(1); each slot's Identifier is the name the module
            // refers to.
            foreach (var slot in slots) Add<ItemSlot>(slot, enemy.transform).Identifier = slot;
            return enemy;
        }

        /// <summary>
        /// A one-element TimedEvent array whose event logs c; the tests use it for start, attack
        /// and end events and for awakening sequences.
        /// </summary>
        TimedEvent[] Note(char c)
        {
            var e = new TimedEvent { Event = new() };
            e.Event.AddListener(() => log.Append(c));
            return new[] { e };
        }

        static TypedProceduralAbilityModifier Typed(Kind kind, float value) => new TypedProceduralAbilityModifier { ModifierType = kind, ModifierValue = value };
        static ProceduralAbilityModifier Mod(string key, float multiplier) => new ProceduralAbilityModifier { Key = key, Multiplier = multiplier };

        [Fact]
        public void An_items_abilities_scale_by_the_summed_modifier_sources_of_the_ship_and_slot_it_is_attached_in()
        {
            ItemSlot slot = null;
            LoadScene("Forge", () =>
            {
                var model = Add<ProceduralAbilityObject>("Cannon", EngineLoop.CreatePrefabRoot("Prefabs").transform);
                var power = model.gameObject.AddComponent<ProceduralAbility_DataCalculator>();
                (power.Targets, power.FieldKey, power.BaseValue) = (new[] { Add<BulletLauncher>("Barrel", model.transform).gameObject }, "power", 10);
                // Each calculator modifier weights the summed values of one kind: 0.5 for Damage
                // and 2 for Area.
                power.TypedModifiers.AddRange(new[] { Typed(Kind.Damage, 0.5f), Typed(Kind.Area, 2) });
                var ship = Add<ProceduralAbilityModifierSource>("Ship");
                (ship.ModifierKey, ship.ModifierValue) = (Kind.Damage, 2);
                // A single source can add more than one kind through AdditionalEntries; here the
                // ship contributes Damage 2 and Area 0.5.
                ship.AdditionalEntries.Add(Typed(Kind.Area, 0.5f));
                // The slot's source is a child of the ship's, and the Damage values of both are
                // summed, 2 + 1 = 3.
                var source = Add<ProceduralAbilityModifierSource>("Slot", ship.transform, typeof(ItemSlot));
                (source.ModifierKey, source.ModifierValue, slot) = (Kind.Damage, 1, source.GetComponent<ItemSlot>());
                // The slot starts with a Core whose model is the Cannon prefab; after loading, a
                // BulletLauncher is found under the slot, so the model has been placed there.
                slot.InitialItem = ScriptableObject.CreateInstance<Core>();
                slot.InitialItem.itemModel = model.gameObject;
            });

            Assert.Equal(35f, slot.GetComponentInChildren<BulletLauncher>().power); // 10 * (1 + 0.5 * (2 + 1) + 2 * 0.5)
        }

        [Fact]
        public void A_spell_spawn_point_turns_offsets_and_sizes_its_spawn_on_its_layer_owned_by_the_caster_and_scales_its_abilities_by_the_modifiers_and_the_charge()
        {
            GameobjectData caster = null;
            SpellSpawner spell = null;
            LoadScene("Spells", () =>
            {
                var bolt = Add<DamageZone>("Bolt", EngineLoop.CreatePrefabRoot("Prefabs").transform);
                var damage = bolt.gameObject.AddComponent<ProceduralAbility_DamageCalculator>();
                (damage.BaseDamage, damage.FetchZones) = (10, true);
                damage.DamageModifiers.AddRange(new[] { Mod("DAMAGE", 0.5f), Mod("CHARGE", 1) });
                var boost = bolt.gameObject.AddComponent<ProceduralAbility_DataMultiplier>();
                (boost.Targets, boost.FieldKey) = (new[] { bolt.gameObject }, "Damage");
                boost.Modifiers.AddRange(new[] { Mod("CHARGE", 0.5f), Mod("SIZE", 1) });
                var ability = bolt.gameObject.AddComponent<ProceduralAbility>();
                (ability.Target, ability.Entries) = (bolt.gameObject, new[] { new ProceduralAbility.ProceduralAbilityEntry { ModifierKey = "CHARGE", FieldKey = "ImpactEmissionRate" } });

                // The spawner is a child of the caster, and DefineOwner makes that caster the
                // spawned bolt's Owner.
                spell = Add<SpellSpawner>("Spell", (caster = Add<GameobjectData>("Caster")).transform, typeof(SpawnPoint_Spell));
                (spell.gameObject.layer, spell.SpawnCountMin, spell.SpawnCountMax) = (10, 1, 2);
                spell.ObjectsToSpawn.Add(bolt.gameObject);
                var point = spell.GetComponent<SpawnPoint_Spell>();
                (point.RequiresClearSpace, point.DefineOwner, point.CHARGE, point.ScaleMin, point.ScaleMax) = (false, true, 3, 1, 2);
                // Equal minimum and maximum fix the spawn: a 90° turn about z maps the local
                // offset (2, 0, 0) onto (0, 2, 0).
                point.Orientation_Min = point.Orientation_Max = new(0, 0, 90);
                point.Position_Min = point.Position_Max = Vector3.right * 2;
            });
            spell.GetComponent<SpawnPoint_Spell>().ModifyAbility(new() { ["DAMAGE"] = 2 }); // as a gem would, without SIZE

            spell._SpawnInstant();
            var bolt = spell.GetComponentInChildren<DamageZone>();
            Assert.Equal((10, caster, 75f, 3), (bolt.gameObject.layer, bolt.Owner, bolt.Damage, bolt.ImpactEmissionRate)); // 10 * (1 + 0.5 * 2 + 3) * 0.5 * 3, no SIZE; 1 * 3
            Assert.InRange(bolt.transform.localScale.x, 1, 2);
            Assert.True(bolt.transform.position == Vector3.up * 2); // the offset along its turned x
            // After switching to Random, the second call leaves two bolts under the spawner.
            spell.SpawnModeType = SpellSpawner.SpawnMode.Random;
            spell._SpawnInstant();
            Assert.Equal(2, spell.GetComponentsInChildren<DamageZone>().Length);

            var crate = Add<ItemDrop>("Crate", null, typeof(GameobjectData));
            crate.MaxItems = 4;
            // With SIZE 1 and a 0.5 multiplier, MaxItems becomes 4 × 0.5 × 1 = 2.
            var half = crate.gameObject.AddComponent<ProceduralAbility_DataMultiplier>();
            (half.Targets, half.FieldKey) = (new[] { crate.gameObject }, "MaxItems");
            half.Modifiers.Add(Mod("SIZE", 0.5f));
            half.ModifyAbility(new System.Collections.Generic.Dictionary<string, float> { ["SIZE"] = 1 });
            // The key is switched to localScale only after ModifyAbility, and the OnValidate
            // prediction leaves the crate's scale at one.
            half.FieldKey = "localScale";
            half.OnValidate(); // the editor's prediction
            Assert.Equal((2, Vector3.one), (crate.MaxItems, crate.transform.localScale));
        }

        [Fact]
        public void An_attack_sequence_runs_its_elements_in_turn_with_their_events_spells_and_attacks_and_stops_its_spells_with_the_module()
        {
            AI_Attack attack = null;
            LoadScene("Sequence", () =>
            {
                BulletPool();
                attack = Enemy<AI_Attack>("MainCore", "Nova");
                // The gun sits under the MainCore slot and the toggled spell under Nova, the names
                // the attack elements use.
                var gun = Add<BulletLauncherController>("Gun", attack.transform.GetChild(0), typeof(BulletLauncher));
                (gun.Launcher = gun.GetComponent<BulletLauncher>()).Bullet = BulletPrefab<BulletScript>();
                // A zero cooldown lets the gun fire on every attack activation.
                gun.cooldown = 0;
                gun.OnLaunchBullet.AddListener(() => log.Append('*'));
                Add<BasicAbility_Toggle>("Spell", attack.transform.GetChild(1), typeof(Spell)).GetComponent<Spell>().Log = log;
                attack.AttackSequence = Add<AI_AttackSequence>("Sequence", attack.transform);
                // Two elements run in turn: the Order one runs once only, and the Parallel one
                // repeats.
                foreach (var pattern in new[] { Mode.Order, Mode.Parallel })
                {
                    var element = Add<AI_AttackElement>("Element", attack.AttackSequence.transform);
                    (element.ActivationPattern, element.OnceOnly) = (pattern, pattern == Mode.Order);
                    (element.StartEvents, element.AttackEvents, element.EndEvents) = (Note('<'), Note('!'), Note('>'));
                    // The spell is always chosen (probability 100) and lasts 0.05 s; attacks
                    // trigger every 0.03 s for 0.1 s, which is two shots per element in the
                    // expected log.
                    element.Spells = new[] { new AI_SpellElementPattern { SpellToActivate = { new AI_SpellElementPattern.AI_SpellElementPatternEntry { Spell = "Nova", Probability = 100 } }, Duration_MinMax = Vector2.one * 0.05f } };
                    element.Attacks = new[] { new AI_AttackElementPattern { ActivationFrequency_MinMax = Vector2.one * 0.03f, Duration_MinMax = Vector2.one * 0.1f, AbilitiesToActivate = { "MainCore" } } };
                }
            });

            // Three '>' end events split the log into four parts.
            RunUntil(() => log.ToString().Split('>').Length == 4);
            Assert.Equal("<!+-**><!+**-+-><!+**-+->", log.ToString()); // Order: the spell, then the shots; Parallel: both; the first once only
            // Waits until the spell has just switched on, so that switching the module off catches
            // it active.
            RunUntil(() => log[^1] == '+');
            attack.SetPriority(AI_Priority.AlwaysInactive);
            EngineLoop.Run(0.5f);
            Assert.EndsWith("-><!+-", log.ToString()); // the spell stops with the module, nothing follows
        }

        [Fact]
        public void An_awakening_module_awakens_the_named_abilities_of_its_ship_once_each_time_it_turns_on()
        {
            AI_AwakenAbility awaken = null;
            LoadScene("Awakening", () =>
            {
                (awaken = Enemy<AI_AwakenAbility>("Wings")).AbilitiesToAwake = new[] { "Wings" };
                // The awakening ability sits under that slot, and its sequence logs 'W'.
                var wings = Add<BasicAbility_Awakening>("Ability", awaken.transform.GetChild(0), typeof(EventSequence));
                (wings.AwakeningSequence = wings.GetComponent<EventSequence>()).TimedEvents = Note('W');
            });

            EngineLoop.Run(0.5f);
            Assert.Equal("W", log.ToString());
            // Off for 0.1 s and then on again, the module awakens the ability a second time,
            // giving "WW".
            awaken.SetPriority(AI_Priority.AlwaysInactive);
            EngineLoop.Run(0.1f);
            awaken.SetPriority(AI_Priority.Permanent);
            EngineLoop.Run(0.5f);
            Assert.Equal("WW", log.ToString());
        }
    }
}
