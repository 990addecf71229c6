/*
 * Tests the inventory UI and the parts around it. LoadInventory builds a scene with a drag slot, a
 * three-slot inventory and a hidden tooltip whose effect entry defaults to "-", and an optional
 * callback can extend that scene. Item makes Gemstone assets with a name and effect lines, and
 * Drag plays begin-drag, drop and end-drag and then steps one frame. The tests cover filling
 * slots, moves, swaps and the full event, overflow onto new pages, per-slot text and hover scale,
 * right-click selection and placing the gem on a hex-grid carrier, database lookup and the
 * inventory registry, the inventory in the running level, and tooltips.
 */
using System.Collections.Generic;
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
        /// <summary>
        /// One left-button pointer with no EventSystem serves every drag, hover and left click.
        /// </summary>
        readonly PointerEventData pointer = new PointerEventData(null) { button = PointerEventData.InputButton.Left };

        /// <summary>
        /// The extend callback runs while the scene is being built, so its additions exist before
        /// the scene starts.
        /// </summary>
        void LoadInventory(System.Action<InventoryRoot> extend = null)
        {
            LoadScene("InventoryScreen", () =>
            {
                var root = Add<InventoryRoot>("InventoryRoot", null, typeof(RectTransform));
                root.ItemDragSlot = new GameObject("DragSlot", typeof(RectTransform)).transform;
                root.ItemDragSlot.SetParent(root.transform, false);
                inventory = Add<Inventory>("Inventory", root.transform, typeof(RectTransform));
                inventory.SlotCollection = new GameObject("Slots", typeof(RectTransform)).transform;
                inventory.SlotCollection.SetParent(inventory.transform, false);
                // Three slots make the capacity that the full and multi-page tests rely on.
                for (int i = 0; i < 3; i++) Add<InventorySlot>("Slot" + i, inventory.SlotCollection, typeof(RectTransform));
                tooltip = inventory.Tooltip = Add<ToolTip>("ToolTip", inventory.transform, typeof(RectTransform));
                var name = Add<ToolTipEntry>("Name", tooltip.transform);
                name.Key = "ItemName";
                nameLine = name.TextElement = name.gameObject.AddComponent<TextMeshProUGUI>();
                var effect = Add<ToolTipEntry>("Effect", tooltip.transform);
                effect.Key = "ItemEffect_0";
                effect.DefaultText = "-";
                effectLine = effect.TextElement = effect.gameObject.AddComponent<TextMeshProUGUI>();
                // The tooltip starts hidden, so seeing it active proves that a hover showed it.
                tooltip.gameObject.SetActive(false);
                extend?.Invoke(root);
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
            // The slot's item container is what gets dragged, and the target slot receives the
            // drop.
            var content = from.ItemContainer;
            content.OnBeginDrag(pointer);
            to.OnDrop(pointer);
            content.OnEndDrag(pointer);
            // The extra frame lets the slots settle after the drop before the asserts read them.
            EngineLoop.Step(Frame);
        }

        [Fact]
        public void Items_fill_free_slots_and_dragging_moves_or_swaps_them()
        {
            LoadInventory();
            inventory.gameObject.SetActive(false); // as Menus.Start initializes its hidden inventory
            inventory.Initialize();
            inventory.gameObject.SetActive(true);
            Gemstone ruby = Item("Ruby"), opal = Item("Opal");
            bool full = false;
            // The flag stays false unless an add fails for lack of room.
            inventory.OnInventoryFull += (item, position) => full = true;

            // Each add takes the first free slot, ruby in 0 and opal in 1, which leaves 2 as the
            // next empty slot.
            Assert.True(inventory.AddItem(ruby, 0));
            Assert.True(inventory.AddItem(opal, 0));
            Assert.Equal(new BasicItem[] { ruby, opal }, inventory.Items.GetRange(0, 2));
            Assert.Equal(2, inventory.FindEmptySlot());

            // Dropping on an empty slot moves the item: slot 0 is emptied and the Items list
            // follows the slots.
            Drag(inventory.GetSlot(0), inventory.GetSlot(2));
            Assert.False(inventory.GetSlot(0).ITEM.Validate);
            Assert.Same(ruby, inventory.GetSlot(2).ITEM);
            Assert.Same(ruby, inventory.Items[2]);

            // Dropping on a filled slot swaps: opal goes from 1 to 2 and ruby from 2 to 1.
            Drag(inventory.GetSlot(1), inventory.GetSlot(2));
            Assert.Same(ruby, inventory.GetSlot(1).ITEM);
            Assert.Same(opal, inventory.GetSlot(2).ITEM);
            Assert.Same(opal, inventory.Items[2]);

            // Jade takes slot 0, which the first drag emptied, filling the inventory. Onyx then
            // fails and raises the full event.
            Assert.True(inventory.AddItem(Item("Jade"), 0));
            Assert.False(full);
            Assert.False(inventory.AddItem(Item("Onyx"), 0));
            Assert.True(full);
        }

        [Fact]
        public void Items_that_overflow_the_inventory_go_to_new_pages_that_the_page_buttons_turn()
        {
            InventoryMultiPage pages = null;
            LoadInventory(root =>
            {
                pages = root.gameObject.AddComponent<InventoryMultiPage>();
                (pages.BaseInventory, pages.AdditionalInventoryTemplate) = (inventory, Object.Instantiate(inventory, EngineLoop.CreatePrefabRoot("Prefabs").transform));
                pages.PageNumberText = Add<TextMeshProUGUI>("Page", root.transform);
                (pages.TurnLeftButton, pages.TurnRightButton) = (Add<UnityEngine.UI.Button>("Left", root.transform), Add<UnityEngine.UI.Button>("Right", root.transform));
            });
            Inventory created = null;
            pages.OnInventoryCreated += page => created = page;

            // Four items in three slots push Gem3 into a newly created page.
            for (int i = 0; i < 4; i++) inventory.AddItem(Item("Gem" + i), 0);

            Assert.Equal("Gem3", created.Items[0].itemName);
            // On page 1 of 2 only the right button works, and after turning the page only the left
            // one does.
            Assert.Equal(("1/2", false, true), (pages.PageNumberText.text, pages.TurnLeftButton.interactable, pages.TurnRightButton.interactable));
            pages.NextPage();
            // Turning the page shows the new inventory and hides the base one.
            Assert.True(created.gameObject.activeSelf && !inventory.gameObject.activeSelf);
            Assert.Equal(("2/2", true, false), (pages.PageNumberText.text, pages.TurnLeftButton.interactable, pages.TurnRightButton.interactable));
        }

        [Fact]
        public void A_slots_text_entries_and_hover_scale_follow_its_item_and_a_right_click_selects_it_for_the_gem_grid()
        {
            ItemTextBehaviour texts = null;
            ItemHover_Scale hover = null;
            LoadInventory(root =>
            {
                root.gameObject.AddComponent<ItemSelector>().marker = Add<RectTransform>("Marker", root.transform);
                var slot = root.GetComponentInChildren<InventorySlot>();
                hover = slot.gameObject.AddComponent<ItemHover_Scale>();
                hover.Scale = Vector3.one * 2;
                texts = Add<ItemTextBehaviour>("Texts", slot.transform);
                texts.TargetSlot = slot;
                // A slot-level text entry for the first effect line, defaulting to "-".
                texts.Entries = new List<ItemTextBehaviour.ItemTextEntry> { new ItemTextBehaviour.ItemTextEntry { Key = "ItemEffect_0", TextElement = effectLine = Add<TextMeshProUGUI>("Effect", slot.transform), DefaultText = "-" } };
            });
            // The entry shows its default while the slot is empty and the item's first effect once
            // it is filled.
            Assert.Equal("-", effectLine.text);
            var ruby = Item("Ruby", "+5 power");
            ruby.itemType = ItemType.Gemstone;
            inventory.AddItem(ruby, 0);
            Assert.Equal("+5 power", effectLine.text);

            hover.OnPointerEnter(pointer);
            // One fixed step applies the hover scale to the item's GUI attachment, and leaving
            // sets it back to one.
            EngineLoop.Step(Time.fixedDeltaTime);
            var attachment = inventory.GetSlot(0).GetComponentInChildren<ItemGuiAttachment>();
            Assert.Equal(Vector3.one * 2, attachment.transform.localScale);
            hover.OnPointerExit(pointer);
            Assert.Equal(Vector3.one, attachment.transform.localScale);

            // A right click makes the slot's item the selector's static selected item.
            inventory.GetSlot(0).OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Right });
            Assert.Same(ruby, ItemSelector._ITEM);
            Input.SetKey(KeyCode.E, true);
            EngineLoop.Step(Frame);
            // Holding E for a frame sets the static direction to 30.
            Assert.Equal(30f, ItemSelector.DirectionGemstone);

            // The selected gem goes onto a carrier of the hex grid where the mouse points, with a left click.
            var ship = Add<ShipController>("Ship", null, typeof(GameobjectData), typeof(UniversalHexagonGrid));
            var carrier = Add<GemstoneCarrier>("Socket", ship.transform);
            carrier.selection = new GameObject("Preview");
            var camera = Add<Camera>("Camera");
            (camera.tag, camera.transform.position, camera.transform.rotation) = ("MainCamera", new Vector3(0, 10, 0), Quaternion.Euler(90, 0, 0));
            Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
            Input.SetMouseButton(0, true);
            EngineLoop.Run(0.1f);
            Assert.Same(ruby, carrier.Item);
            // Placing the gem records one entry under its item name in the ship's information.
            Assert.Single(ship.ShipInformation["Ruby"]);
            // The direction is static, so it is set back to 0 to keep it from carrying into other
            // tests.
            ItemSelector.DirectionGemstone = 0;
        }

        [Fact]
        public void The_item_database_finds_items_by_type_and_index_and_the_registry_hands_out_registered_inventories()
        {
            var accessor = ScriptableObject.CreateInstance<DatabaseAccessor>();
            accessor.database = ScriptableObject.CreateInstance<Database>();
            Gemstone ruby = Item("Ruby"), opal = Item("Opal");
            accessor.database.ItemDatabase["Gemstone"] = new List<BasicItem> { ruby, opal };
            EngineLoop.RegisterResource("DatabaseAccessor", accessor);

            // Items are found by position in their type's list, and the item's ID becomes that
            // index, 1 for opal.
            Assert.Same(opal, DatabaseAccessor.Database._getItem(1, ItemType.Gemstone));
            Assert.Equal(1, opal.ID);
            // An index past the end, or a type with no list, returns an invalid item instead of
            // throwing.
            Assert.False(DatabaseAccessor.Database._getItem(2, ItemType.Gemstone).Validate);
            Assert.False(DatabaseAccessor.Database._getItem(0, ItemType.Cores).Validate);

            LoadInventory();
            InventoryService.RegisterInventory(inventory, InventoryService.InventoryIdentifiers.Storage);
            Assert.Same(inventory, InventoryService.GetInventory(InventoryService.InventoryIdentifiers.Storage));
            // Asking for an identifier that was never registered throws InvalidOperationException.
            Assert.Throws<System.InvalidOperationException>(() => InventoryService.GetInventory(InventoryService.InventoryIdentifiers.Equipment));
        }

        [Fact]
        public void In_the_running_level_the_opened_inventory_takes_items_moves_them_and_shows_their_tooltip()
        {
            StartInFirstLevel();
            EngineLoop.Run(1f);
            // The Inventory button is held for one frame, then released, to open the level's
            // inventory menu.
            Input.SetButton("Inventory", true);
            EngineLoop.Step(Frame);
            Input.SetButton("Inventory", false);
            inventory = Menus.inventory;
            Assert.True(inventory.gameObject.activeInHierarchy);
            Gemstone ruby = Item("Ruby", "+5 power");

            Assert.True(inventory.AddItem(ruby, 0));
            // The level's inventory has at least four slots, unlike the three-slot test scene.
            Drag(inventory.GetSlot(0), inventory.GetSlot(3));
            Assert.Same(ruby, inventory.Items[3]);
            inventory.GetSlot(3).OnPointerEnter(pointer);
            Assert.True(inventory.Tooltip.gameObject.activeSelf);
            // The level's tooltip has a child named ItemName that shows the item's name.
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

            // Opal takes the first free slot, 1. It has no effects, so its effect line falls back
            // to "-".
            inventory.AddItem(Item("Opal"), 0);
            inventory.GetSlot(1).OnPointerEnter(pointer);
            Assert.Equal(("Opal", "-"), (nameLine.text, effectLine.text));
        }
    }
}
