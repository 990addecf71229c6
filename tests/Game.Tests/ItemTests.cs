/*
 * Builds a hangar scene with two item slots and checks how each resolves its initial item, then
 * swaps in a new item and checks the attachment one frame later. An item with a model gets a clone
 * under an ITEMATTACHMENT child, which carries an ItemAttachment component and the slot's layer.
 * An item with neither model nor icon resolves to BasicItem.NullObject. An icon-only item is shown
 * through a SpriteRenderer.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ItemTests : EngineTest
    {
        [Fact]
        public void A_slot_holds_its_valid_initial_item_and_a_new_item_replaces_the_model()
        {
            ItemSlot slot = null, emptySlot = null;
            Core cannon = null;
            DefenseCore shield = null;
            LoadScene("Hangar", () =>
            {
                var prefabs = new GameObject("Prefabs");
                // The prefab holder is inactive, so the model stays a template; the asserts only
                // look at the slot's "(Clone)" copy.
                prefabs.SetActive(false);
                cannon = ScriptableObject.CreateInstance<Core>();
                cannon.itemName = "Cannon";
                cannon.itemModel = new GameObject("CannonModel");
                cannon.itemModel.transform.SetParent(prefabs.transform);
                shield = ScriptableObject.CreateInstance<DefenseCore>();
                shield.itemIcon = new Sprite();
                slot = Add<ItemSlot>("Slot");
                // Layer 9 is checked again on the cloned model, which must take the slot's layer.
                slot.gameObject.layer = 9;
                slot.InitialItem = cannon;
                emptySlot = Add<ItemSlot>("EmptySlot");
                emptySlot.InitialItem = ScriptableObject.CreateInstance<Gemstone>(); // neither model nor icon
            });

            Assert.Same(cannon, slot.Item);
            var model = slot.transform.Find("ITEMATTACHMENT/CannonModel(Clone)");
            Assert.NotNull(model.GetComponent<ItemAttachment>());
            Assert.Equal(9, model.gameObject.layer);
            Assert.Same(BasicItem.NullObject, emptySlot.Item);

            slot.Item = shield;
            EngineLoop.Step(Frame);
            Assert.Same(shield, slot.Item);
            Assert.Null(slot.transform.Find("ITEMATTACHMENT/CannonModel(Clone)"));
            Assert.Same(shield.itemIcon, slot.transform.Find("ITEMATTACHMENT/ItemAttachment").GetComponent<SpriteRenderer>().sprite);
        }
    }
}
