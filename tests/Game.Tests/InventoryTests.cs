using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class InventoryTests : EngineTest
    {
        Inventory inventory;
        ToolTip tooltip;
        TextMeshProUGUI nameLine, effectLine;
        readonly PointerEventData pointer = new PointerEventData(null) { button = PointerEventData.InputButton.Left };

        void LoadInventory()
        {
            LoadScene("InventoryScreen", () =>
            {
                var root = Add<InventoryRoot>("InventoryRoot", null, typeof(RectTransform));
                root.ItemDragSlot = new GameObject("DragSlot", typeof(RectTransform)).transform;
                root.ItemDragSlot.SetParent(root.transform, false);
                inventory = Add<Inventory>("Inventory", root.transform, typeof(RectTransform));
                inventory.SlotCollection = new GameObject("Slots", typeof(RectTransform)).transform;
                inventory.SlotCollection.SetParent(inventory.transform, false);
                for (int i = 0; i < 3; i++) Add<InventorySlot>("Slot" + i, inventory.SlotCollection, typeof(RectTransform));
                tooltip = inventory.Tooltip = Add<ToolTip>("ToolTip", inventory.transform, typeof(RectTransform));
                var name = Add<ToolTipEntry>("Name", tooltip.transform);
                name.Key = "ItemName";
                nameLine = name.TextElement = name.gameObject.AddComponent<TextMeshProUGUI>();
                var effect = Add<ToolTipEntry>("Effect", tooltip.transform);
                effect.Key = "ItemEffect_0";
                effect.DefaultText = "-";
                effectLine = effect.TextElement = effect.gameObject.AddComponent<TextMeshProUGUI>();
                tooltip.gameObject.SetActive(false);
            });
        }

        static Gemstone Item(string name, params string[] effects)
        {
            var item = ScriptableObject.CreateInstance<Gemstone>();
            item.itemName = name;
            item.itemEff = effects;
            item.itemIcon = new Sprite();
            return item;
        }

        void Drag(InventorySlot from, InventorySlot to)
        {
            var content = from.ItemContainer;
            content.OnBeginDrag(pointer);
            to.OnDrop(pointer);
            content.OnEndDrag(pointer);
            EngineLoop.Step(Frame);
        }

        [Fact]
        public void Items_fill_free_slots_and_dragging_moves_or_swaps_them()
        {
            LoadInventory();
            Gemstone ruby = Item("Ruby"), opal = Item("Opal");
            bool full = false;
            inventory.OnInventoryFull += (item, position) => full = true;

            Assert.True(inventory.AddItem(ruby, 0));
            Assert.True(inventory.AddItem(opal, 0));
            Assert.Equal(new BasicItem[] { ruby, opal }, inventory.Items.GetRange(0, 2));
            Assert.Equal(2, inventory.FindEmptySlot());

            Drag(inventory.GetSlot(0), inventory.GetSlot(2));
            Assert.False(inventory.GetSlot(0).ITEM.Validate);
            Assert.Same(ruby, inventory.GetSlot(2).ITEM);
            Assert.Same(ruby, inventory.Items[2]);

            Drag(inventory.GetSlot(1), inventory.GetSlot(2));
            Assert.Same(ruby, inventory.GetSlot(1).ITEM);
            Assert.Same(opal, inventory.GetSlot(2).ITEM);
            Assert.Same(opal, inventory.Items[2]);

            Assert.True(inventory.AddItem(Item("Jade"), 0));
            Assert.False(full);
            Assert.False(inventory.AddItem(Item("Onyx"), 0));
            Assert.True(full);
        }

        [Fact]
        public void In_the_running_level_the_opened_inventory_takes_items_moves_them_and_shows_their_tooltip()
        {
            StartInFirstLevel();
            EngineLoop.Run(1f);
            Input.SetButton("Inventory", true);
            EngineLoop.Step(Frame);
            Input.SetButton("Inventory", false);
            inventory = Menus.inventory;
            Assert.True(inventory.gameObject.activeInHierarchy);
            Gemstone ruby = Item("Ruby", "+5 power");

            Assert.True(inventory.AddItem(ruby, 0));
            Drag(inventory.GetSlot(0), inventory.GetSlot(3));
            Assert.Same(ruby, inventory.Items[3]);
            inventory.GetSlot(3).OnPointerEnter(pointer);
            Assert.True(inventory.Tooltip.gameObject.activeSelf);
            Assert.Equal("Ruby", inventory.Tooltip.transform.Find("ItemName").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void Hovering_a_filled_slot_shows_the_items_tooltip_and_leaving_hides_it()
        {
            LoadInventory();
            inventory.AddItem(Item("Ruby", "+5 power"), 0);

            inventory.GetSlot(1).OnPointerEnter(pointer); // empty slot: no tooltip
            Assert.False(tooltip.gameObject.activeSelf);
            inventory.GetSlot(0).OnPointerEnter(pointer);
            Assert.True(tooltip.gameObject.activeSelf);
            Assert.Equal(("Ruby", "+5 power"), (nameLine.text, effectLine.text));
            inventory.GetSlot(0).OnPointerExit(pointer);
            Assert.False(tooltip.gameObject.activeSelf);

            inventory.AddItem(Item("Opal"), 0);
            inventory.GetSlot(1).OnPointerEnter(pointer);
            Assert.Equal(("Opal", "-"), (nameLine.text, effectLine.text));
        }
    }
}
