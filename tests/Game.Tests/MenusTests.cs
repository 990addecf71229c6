/*
 * Runs the in-game menus inside a master scene that loads a hand-built level. StartInLevel
 * registers scene builders, creates a save and changes to the level; BuildLevel supplies a player
 * ship with item slots and the menu hierarchy the Menus component is given. The key helpers press
 * and release over two frames, so each call counts as one press. The tests check that menus toggle
 * and stop the ship, that leaving saves and returns to the main menu, and that menu keys are
 * ignored during an item drag.
 */
using System.IO;
using Sollevik.MasterScene;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MenusTests : EngineTest
    {
        Menus menus;
        Inventory inventory;
        ShipController ship;

        /// <summary>
        /// The current save is static, so clearing it keeps a save from an earlier test from
        /// carrying over.
        /// </summary>
        public MenusTests() => SaveGame.CurrentSaveGame = null;

        // The master scene with the scene manager and the save system; Play creates a save and changes to the level.
        void StartInLevel()
        {
            EngineLoop.RegisterScene("MainMenu", () => new GameObject("MainMenuBackdrop"));
            EngineLoop.RegisterScene("Level", BuildLevel);
            LoadScene("Master", () => Add<MasterScene_Manager>("MasterScene_Manager", null, typeof(SaveSystem)));
            SaveSystem.getSingleton._CreateNewSave();
            MasterScene_Manager._Instance._ChangeScene("Level");
            RunUntil(() => MasterScene_Manager._CurrentScene == "Level");
            // 1.5 s more runs after the change, and only then do the tests check their starting
            // state.
            EngineLoop.Run(1.5f);
        }

        void BuildLevel()
        {
            var player = new GameObject("Player", typeof(PlayerInput), typeof(GameobjectData));
            player.GetComponent<PlayerInput>().actions = ScriptableObject.CreateInstance<InputActionAsset>();
            // One ItemSlot per named group on the player, with the group name as its Identifier.
            foreach (var group in new[] { "MainCore", "DefaultAttack", "DefenseCore", "DefaultDefense", "Spell_1", "Spell_2" })
                Add<ItemSlot>(group, player.transform).Identifier = group;
            ship = player.AddComponent<ShipController>();
            player.AddComponent<Player>().MovementType = Player.MovementMode.FreeMovement;

            menus = Add<Menus>("GameMenus", null, typeof(RectTransform), typeof(InventoryRoot));
            menus.GetComponent<InventoryRoot>().ItemDragSlot = Child("DragSlot", menus.transform);
            inventory = Add<Inventory>("Inventory", menus.transform, typeof(RectTransform));
            inventory.SlotCollection = Child("Slots", inventory.transform);
            for (int i = 0; i < 2; i++) Add<InventorySlot>("Slot" + i, inventory.SlotCollection, typeof(RectTransform));
            inventory.Tooltip = Add<ToolTip>("ToolTip", inventory.transform, typeof(RectTransform));
            menus.leaveMenue = Child("LeaveMenu", menus.transform).gameObject;
            // The leave button is wired to Menus.LeaveGane, and the first test invokes its onClick
            // directly.
            Add<Button>("LeaveButton", menus.leaveMenue.transform, typeof(RectTransform)).onClick.AddListener(menus.LeaveGane);
            menus.SystemMenue = Child("SystemMenu", menus.transform).gameObject;
            menus.Helptext = Add<Text>("Helptext", menus.transform, typeof(RectTransform));
            menus.Hover = Child("Hover", menus.transform);
        }

        /// <summary>
        /// SetParent with false keeps the child's local values instead of preserving its world
        /// position.
        /// </summary>
        static RectTransform Child(string name, Transform parent)
        {
            var child = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            child.SetParent(parent, false);
            return child;
        }

        static void PressInventory()
        {
            // The button is down for one frame and up for the next, so one toggle is seen per
            // call.
            Input.SetButton("Inventory", true);
            EngineLoop.Step(Frame);
            Input.SetButton("Inventory", false);
            EngineLoop.Step(Frame);
        }

        static void PressEscape()
        {
            Input.SetKey(KeyCode.Escape, true);
            EngineLoop.Step(Frame);
            Input.SetKey(KeyCode.Escape, false);
            EngineLoop.Step(Frame);
        }

        [Fact]
        public void Menu_keys_open_and_close_the_menus_and_stop_the_ship_and_leaving_saves_and_goes_to_the_main_menu()
        {
            StartInLevel();
            Assert.False(inventory.gameObject.activeSelf);
            Assert.False(menus.leaveMenue.activeSelf);
            Assert.True(ship.enabled);

            PressInventory();
            Assert.True(inventory.gameObject.activeSelf);
            Assert.False(ship.enabled);
            PressInventory();
            Assert.False(inventory.gameObject.activeSelf);
            Assert.True(ship.enabled);

            PressEscape();
            Assert.True(menus.leaveMenue.activeSelf);
            Assert.False(ship.enabled);

            GameObject.Find("LeaveButton").GetComponent<Button>().onClick.Invoke();
            RunUntil(() => MasterScene_Manager._CurrentScene == "MainMenu");
            // Leaving writes the save, which shows both in the log and as savedGames.swag in the
            // persistent data path.
            Assert.Contains(Log, l => l.text == "Savefile sucessfully saved");
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "savedGames.swag")));
            // GameMenus belonged to the level scene, so after the change it is gone and the main
            // menu's backdrop is present.
            Assert.Null(GameObject.Find("GameMenus"));
            Assert.NotNull(GameObject.Find("MainMenuBackdrop"));
        }

        [Fact]
        public void Any_menu_key_closes_the_open_menu_but_none_works_while_an_item_is_dragged()
        {
            StartInLevel();
            // Escape opens the leave menu, and the inventory key then closes it rather than
            // opening the inventory.
            PressEscape();
            PressInventory();
            Assert.False(menus.leaveMenue.activeSelf);
            Assert.False(inventory.gameObject.activeSelf);
            Assert.True(ship.enabled);

            PressInventory();
            var gem = ScriptableObject.CreateInstance<Gemstone>();
            gem.itemIcon = new Sprite();
            inventory.AddItem(gem, 0);
            var pointer = new PointerEventData(null) { button = PointerEventData.InputButton.Left };
            var dragged = inventory.GetSlot(0).ItemContainer;
            // Once the drag has begun and not yet ended, neither key closes the inventory or opens
            // the leave menu.
            dragged.OnBeginDrag(pointer);
            PressInventory();
            PressEscape();
            Assert.True(inventory.gameObject.activeSelf);
            Assert.False(menus.leaveMenue.activeSelf);

            dragged.OnEndDrag(pointer);
            // After OnEndDrag, one frame is stepped before the inventory key works again.
            EngineLoop.Step(Frame);
            PressInventory();
            Assert.False(inventory.gameObject.activeSelf);
            Assert.True(ship.enabled);
        }
    }
}
