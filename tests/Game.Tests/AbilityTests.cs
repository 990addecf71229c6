using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests
{
    public class AbilityTests : EngineTest
    {
        /// <summary>
        /// Added beside each controller on the same object, it records calls as "on", "off", "cast"
        /// and "finish" in the order they arrive.
        /// </summary>
        class CountingAbility : BasicAbility
        {
            public readonly List<string> Calls = new List<string>();
            public override void ActivateAbility() => Calls.Add("on");
            public override void DeactivateAbility() => Calls.Add("off");
            public override void CastEffect(ref float casttime) => Calls.Add("cast");
            public override void FinishCasting(ref float casttime) => Calls.Add("finish");
        }

        /// <summary>
        /// Both ship and actions are assigned inside LoadShip and hold nothing before it runs.
        /// </summary>
        GameobjectData ship;
        InputActionAsset actions;

        // A ship with its input actions; each ability sits on a child, with its controller driven by the ship's input.
        T Ability<T>(string name, string button) where T : Component, IUserControllable
        {
            // The controller and a CountingAbility share a child of the ship, and Calls reads the
            // list from that child.
            var controller = Add<T>(name, ship.transform, typeof(CountingAbility));
            (controller.UserControlled, controller.ActivationButton, controller.InputSystem) = (true, button, ship.GetComponent<PlayerInput>());
            return controller;
        }

        void LoadShip(System.Action build)
        {
            LoadScene("Dock", () =>
            {
                ship = Add<GameobjectData>("Ship", null, typeof(ShipController), typeof(PlayerInput));
                // No regeneration, so the test's mana figures come from costs alone; one 30-mana
                // shot leaves 70 of 100.
                ship.Manaregeneration_Second = 0;
                actions = ScriptableObject.CreateInstance<InputActionAsset>();
                var map = actions.AddActionMap("Player");
                // Each action is bound to the keyboard path of the same name, for example
                // "<Keyboard>/Attack".
                foreach (var action in new[] { "Attack", "Defense", "Spell1", "Spell2" }) map.AddAction(action, "<Keyboard>/" + action);
                ship.GetComponent<PlayerInput>().actions = actions;
                // The builder runs after the ship and its actions exist, so Ability can hand
                // controllers the ship's PlayerInput.
                build();
            });
        }

        static List<string> Calls(Component c) => c.GetComponent<CountingAbility>().Calls;

        /// <summary>
        /// Presses, runs for the given time, releases, and then runs 0.05 s more so the release is
        /// handled before the next step.
        /// </summary>
        void Hold(string action, float seconds)
        {
            actions[action].Press();
            EngineLoop.Run(seconds);
            actions[action].Release();
            EngineLoop.Run(0.05f);
        }

        [Fact]
        public void Controllers_fire_on_press_with_cooldown_and_mana_charge_while_held_toggle_shield_while_held_and_cast_on_death()
        {
            BasicAbility_InstantCast gun = null;
            BasicAbility_ChargeCast charge = null;
            BasicAbility_Toggle toggle = null;
            BasicAbility_ShieldLike shield = null;
            BasicAbility_CastOnDeath lastWill = null;
            LoadShip(() =>
            {
                gun = Ability<BasicAbility_InstantCast>("Gun", "Attack");
                (gun.Owner, gun.ManaCost, gun.cooldown, gun.ReadyObject) = (ship, 30, 1f, new GameObject("Ready"));
                charge = Ability<BasicAbility_ChargeCast>("Beam", "Spell1");
                toggle = Ability<BasicAbility_Toggle>("Cloak", "Spell2");
                shield = Ability<BasicAbility_ShieldLike>("Shield", "Defense");
                lastWill = Add<BasicAbility_CastOnDeath>("LastWill", ship.transform, typeof(CountingAbility), typeof(GameobjectData));
            });

            // The second press comes 0.15 s after the first, inside the 1 s cooldown, so only one
            // "on" is recorded and ReadyObject is hidden.
            Hold("Attack", 0.1f);
            Hold("Attack", 0.1f); // cooling down
            Assert.Equal(new[] { "on" }, Calls(gun));
            Assert.Equal((70f, false), (ship.Mana, gun.ReadyObject.activeSelf));
            EngineLoop.Run(1f);
            // After the cooldown has passed, two more presses add one shot: 100 − 2 × 30 = 40
            // mana.
            Hold("Attack", 0.1f);
            Hold("Attack", 0.1f);
            Assert.Equal(2, Calls(gun).Count);
            Assert.Equal(40f, ship.Mana); // no mana for a third shot

            // "cast" repeats while the action is held and "finish" comes last after release; the
            // count range allows one step either way.
            Hold("Spell1", 0.3f);
            Assert.Equal(("cast", "finish"), (Calls(charge)[0], Calls(charge)[Calls(charge).Count - 1]));
            Assert.InRange(Calls(charge).Count, 15, 17);

            // Two presses toggle the ability on and then off, and the extra deactivation adds
            // nothing; the shield is on while held and off on release.
            Hold("Spell2", 0.1f);
            Hold("Spell2", 0.1f);
            toggle._DeactivateAbility(); // already off
            Hold("Defense", 0.2f);
            Assert.Equal(new[] { "on", "off" }, Calls(toggle));
            Assert.Equal(new[] { "on", "off" }, Calls(shield));

            EngineLoop.Run(2f);
            // After both kills, the cast-on-death ability has been activated exactly once.
            ship._ForceKill();
            lastWill.GetComponent<GameobjectData>()._ForceKill();
            Assert.Equal(new[] { "on" }, Calls(lastWill));
        }

        [Fact]
        public void A_shield_shows_the_ships_procedural_mesh_and_pays_damage_with_mana_until_it_breaks_for_its_recovery_time()
        {
            BasicShield shield = null;
            LoadShip(() =>
            {
                Add<ProceduralDatabaseLoader>("Loader");
                // With the database loader present, the "Hull" key leads to a PROCEDURALROOT child
                // under the ship that holds the dome's renderer.
                ship.gameObject.AddComponent<ProceduralContent>().Key = "Hull";
                var hull = Add<MeshRenderer>("Hull", ship.transform, typeof(MeshFilter));
                Mesh box = null;
                MeshGenerators.GenerateCube(ref box, 2, 1, 1);
                (hull.sharedMaterial, hull.GetComponent<MeshFilter>().sharedMesh) = (new Material(), box);
                shield = Add<BasicShield>("Shield", ship.transform);
                (shield.ShieldMaterial, shield.BrokenRecoverySeconds) = (new Material(), 1f);
            });
            var dome = ship.transform.Find("PROCEDURALROOT");
            // The dome is generated over later steps, and true includes inactive renderers in the
            // search.
            RunUntil(() => dome.GetComponentInChildren<MeshRenderer>(true));
            var gate = Add<BasicShield_Target>("Gate"); // shields a pylon, and is no ship
            gate.ProtectionTargets.Add(Add<GameobjectData>("Pylon"));
            Add<BasicShield>("GateShield", gate.transform);
            // One frame lets the gate and its shield start before the damage; the pylon still
            // loses the full 10 of its 100 health.
            EngineLoop.Step(Frame);
            gate.ProtectionTargets[0].DoDamage(10, null);
            Assert.Equal(90f, gate.ProtectionTargets[0].Health);

            shield.ActivateAbility();
            // Damage is paid with mana while the shield is up: 30 damage leaves health at 100 and
            // mana at 70.
            ship.DoDamage(30, null);
            Assert.True(dome.gameObject.activeSelf);
            Assert.Equal((100f, 70f), (ship.Health, ship.Mana));
            ship.DoDamage(80, null); // more than the mana left: the shield breaks
            // With only 70 mana left, the 80 hit takes mana to 0 and health from 100 to 20.
            Assert.Equal((20f, 0f), (ship.Health, ship.Mana));
            Assert.True(shield.IsBroken && !shield.CanActivate() && !dome.gameObject.activeSelf);
            // The shield recovers once BrokenRecoverySeconds (1 s) has passed.
            EngineLoop.Run(1.1f);
            Assert.False(shield.IsBroken);
        }

        [Fact]
        public void Spells_run_their_sequences_charges_fill_element_by_element_and_stages_grow_with_the_cast_time()
        {
            BasicSequenceSpell nova = null;
            BasicCharging drain = null;
            BasicAbility_ChargeCast purchase = null, staged = null;
            ChargeableElement[] turrets = null;
            ProceduralDataScaler orb = null;
            BasicAbility_Speed speed = null;
            var events = new List<string>();
            // Each event appends its name to events, and the final assertion checks the order
            // across all the spells.
            UnityEvent Note(string text) { var e = new UnityEvent(); e.AddListener(() => events.Add(text)); return e; }
            LoadShip(() =>
            {
                nova = Add<BasicSequenceSpell>("Nova", ship.transform, typeof(EventSequence));
                nova.SpellSequence = nova.GetComponent<EventSequence>();
                (nova.SpellSequence.TimedEvents, nova.SpellSequence.AbortEvents) = (new[] { new TimedEvent { Event = Note("nova"), TImeUntilNextEvent = 1 } }, new[] { Note("abort") });
                drain = Add<BasicCharging>("Drain", ship.transform);
                drain.ManaCost = 2;
                purchase = Add<BasicAbility_ChargeCast>("Build", ship.transform, typeof(BasicChargedPurchase));
                var shop = purchase.GetComponent<BasicChargedPurchase>();
                shop.ChargeAbleElementsRoot = new GameObject("Turrets");
                turrets = new[] { Add<ChargeableElement>("A", shop.ChargeAbleElementsRoot.transform), Add<ChargeableElement>("B", shop.ChargeAbleElementsRoot.transform) };
                foreach (var t in turrets) (t.ManaCost, t.ChargeTime, t.OnFinishedCharging) = (1, 0.1f, Note(t.name));
                staged = Add<BasicAbility_ChargeCast>("Orb", ship.transform, typeof(BasicStagedSpell));
                var stages = staged.GetComponent<BasicStagedSpell>();
                orb = Add<ProceduralDataScaler>("OrbScale", staged.transform);
                (stages.ChargeSystems, stages.TimePerCharge, stages.MaxCharges, stages.ManacostPerStage) = (new[] { orb }, 0.2f, 2, 5);
                stages.FinishChargeSequence = Add<EventSequence>("Release", staged.transform);
                stages.FinishChargeSequence.TimedEvents = new[] { new TimedEvent { Event = Note("release") } };
                speed = Add<BasicAbility_Speed>("Boost", ship.transform);
                (speed.ActivationVelocity, speed.ReferenceVelocity, speed.OnActivated) = (5, 15, Note("fast"));
                // Gravity is off, so the velocity set below is the only motion.
                ship.gameObject.AddComponent<Rigidbody>().useGravity = false;
            });

            // Activating and at once deactivating nova produces the first three entries: abort,
            // nova, abort.
            nova.ActivateAbility();
            nova.DeactivateAbility();
            drain.ActivateAbility();
            EngineLoop.Run(0.2f);
            drain.DeactivateAbility();
            // About ten fixed steps at 2 mana each take mana from 100 to about 80.
            Assert.InRange(ship.Mana, 79f, 81f); // 2 a fixed step

            purchase._ActivateAbility();
            EngineLoop.Run(0.2f);
            purchase._DeactivateAbility();
            EngineLoop.Run(0.05f);
            // Elements charge one after another, each in 0.1 s at 1 mana: after 0.2 s, A has
            // finished and B holds partial charge. Only A's event fires, and B keeps its charge
            // after release.
            Assert.True(turrets[0].Finished && !turrets[1].Finished && turrets[1].CurrentCharge > 0);

            staged._ActivateAbility();
            EngineLoop.Run(0.7f);
            // 0.7 s at 0.2 s per charge would give 3.5 charges, but MaxCharges caps the orb at 2;
            // on release it drops to 0 and the release sequence plays.
            Assert.Equal(2f, orb.Value);
            staged._DeactivateAbility();
            EngineLoop.Run(0.05f);
            Assert.Equal(0f, orb.Value);
            speed.Activate();
            ship.GetComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
            EngineLoop.Run(0.05f);
            // A speed of 10 lies halfway between 5 and 15, and the expected value is 0.5.
            Assert.Equal(0.5f, speed.CalculateValue(), 2);
            Assert.Equal(new[] { "abort", "nova", "abort", "A", "release", "fast" }, events);
        }
    }
}
