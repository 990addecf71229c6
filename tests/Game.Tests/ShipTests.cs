/*
 * Checks ShipController's movement, its ability slots raised and lowered by group name, item
 * equipping and removal, and its hold within a screen boundary. CountingAbility counts its
 * activate and deactivate calls, so the test sees how often the ship drives a slot's ability.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShipTests : EngineTest
    {
        /// <summary>
        /// Counts calls instead of acting, so repeated raises and lowers can be checked.
        /// </summary>
        class CountingAbility : BasicAbility
        {
            public int Activated, Deactivated;
            public override void ActivateAbility() => Activated++;
            public override void DeactivateAbility() => Deactivated++;
        }

        [Fact]
        public void The_ship_moves_as_its_movement_says_and_runs_its_slots_by_group_name()
        {
            ShipController ship = null;
            CountingAbility ability = null;
            ItemSlot mainCore = null;
            LoadScene("Dock", () =>
            {
                ship = Add<ShipController>("Ship", null, typeof(Rigidbody));
                // A kinematic body is not moved by physics forces, so the position reflects only
                // what the ship does.
                ship.GetComponent<Rigidbody>().isKinematic = true;
                ship.speed = 100;
                mainCore = Add<ItemSlot>("MainCore", ship.transform);
                mainCore.Identifier = "MainCore";
                var defense = Add<ItemSlot>("DefaultDefense", ship.transform);
                defense.Identifier = "DefaultDefense";
                ability = Add<CountingAbility>("Shield", defense.transform);
                ability.gameObject.AddComponent<BasicAbility_ShieldLike>();
            });

            ship.movement = new Vector3(1, 0.5f, 0);
            EngineLoop.Step(Time.fixedDeltaTime);
            // After one fixed step the position equals the movement and the movement is reset to
            // zero, so each movement is used once.
            Assert.Equal(new Vector3(1, 0.5f, 0), ship.transform.position);
            Assert.Equal(Vector3.zero, ship.movement);

            // Raising an already raised group activates nothing more, and a group name with no
            // slot changes nothing.
            ship._RaiseDefense("DefaultDefense");
            ship._RaiseDefense("DefaultDefense");
            ship._RaiseDefense("Unknown");
            Assert.Equal((1, 0), (ability.Activated, ability.Deactivated));
            ship._LowerDefense("DefaultDefense");
            Assert.Equal((1, 1), (ability.Activated, ability.Deactivated));

            var core = ScriptableObject.CreateInstance<Core>();
            core.itemIcon = new Sprite();
            ship.EquipItem(core, "MainCore");
            // Index 1 has no slot of that name, so the core stays in the first slot.
            ship.EquipItem(core, "MainCore", 1); // no second main slot
            Assert.Same(core, mainCore.Item);
            // Equipping sets IgnoreInitialItem on the slot.
            Assert.True(mainCore.IgnoreInitialItem);
            ship.RemoveItem("MainCore");
            // Removal puts BasicItem.NullObject in the slot rather than null.
            Assert.Same(BasicItem.NullObject, mainCore.Item);
        }

        [Fact]
        public void A_ship_with_only_a_2D_body_is_held_within_its_screen_boundary()
        {
            ShipController ship = null;
            LoadScene("Screen", () =>
            {
                // The tag lets Camera.main find this camera.
                Add<Camera>("MainCamera").tag = "MainCamera";
                ship = Add<ShipController>("Ship", null, typeof(Rigidbody2D));
                (ship.ScreenConstraint, ship.ScreenBoundary, ship.GetComponent<Rigidbody2D>().isKinematic) = (true, new Vector2(10, 5), true);
            });
            // Starting at x = 12, past the boundary's 10, the ship must be back at x = 10 within
            // 0.1 seconds.
            ship.transform.position = new Vector3(12, 0, 0);
            EngineLoop.Run(0.1f);
            Assert.Equal(10, ship.transform.position.x, 3);
        }
    }
}
