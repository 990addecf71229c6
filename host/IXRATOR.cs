// The host's part of IXRATOR's level flow: the game's level settings in the master scene, and in each level the equipment
// screen, the level's controller and the teleporter at the level's end (Unity would read them from the scene files).
using Essentials.UI.UIElements;
using PritaRel.Basics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public const string SecondLevel = "Level_02";

        // The level list: Play changes to its first level, each level's teleporter to the next, after the last to the main menu.
        static void BuildGameSettings()
        {
            var settings = new GameObject("IXRATORGameSettings").AddComponent<IXRATORGameSettings>();
            settings.LevelList.AddRange(new[] { Selector(FirstLevel), Selector(SecondLevel) });
            (settings.WinScene, settings.UseLevelQueue) = (Selector(MainMenu), true);
        }

        static IXRATOREquipmentScreen BuildLevelFlow(GameObject menus)
        {
            // The equipment screen: the wallet's gemstones, the four sockets with their mirrors, the UI ship and the start.
            var screen = Child(menus, "EquipmentScreen", typeof(RectTransform)).AddComponent<IXRATOREquipmentScreen>();
            var root = screen.gameObject;
            screen.GemstoneInventory = Child(root, "Gemstones", typeof(RectTransform)).AddComponent<Inventory>();
            screen.GemstoneInventory.SlotCollection = Child(screen.GemstoneInventory.gameObject, "Slots", typeof(RectTransform)).transform;
            for (int i = 0; i < 8; i++) Child(screen.GemstoneInventory.SlotCollection.gameObject, "Slot" + i, typeof(RectTransform)).AddComponent<InventorySlot>();
            InventorySlot Socket(string name) => Child(root, name, typeof(RectTransform)).AddComponent<InventorySlot>();
            (screen.AttackSlot, screen.DefenseSlot, screen.SpellSlot_1, screen.SpellSlot_2) = (Socket("Attack"), Socket("Defense"), Socket("Spell1"), Socket("Spell2"));
            (screen.Alternate_AttackSlot, screen.Alternate_DefenseSlot, screen.Alternate_SpellSlot_1, screen.Alternate_SpellSlot_2) =
                (Socket("Alternate_Attack"), Socket("Alternate_Defense"), Socket("Alternate_Spell1"), Socket("Alternate_Spell2"));
            screen.UIPlayerShip = Child(root, "UIPlayerShip");
            foreach (var group in new[] { "MainCore", "DefenseCore", "Spell_1", "Spell_2" }) Child(screen.UIPlayerShip, group).AddComponent<ItemSlot>().Identifier = group;
            screen.UIPlayerShip.AddComponent<ShipController>(); // the sockets' gems go onto the ship on its stand
            AddHull(screen.UIPlayerShip); // the player's ship's hull, which shields copy
            screen.Fader = Child(root, "Fader", typeof(RectTransform)).AddComponent<AlphaFade>();
            screen.InfoText = Child(root, "Info", typeof(RectTransform), typeof(AlphaFade)).AddComponent<TextMeshProUGUI>();
            (screen.TimerText, screen.LevelNameText) = (Child(root, "Timer", typeof(RectTransform)).AddComponent<TextMeshProUGUI>(), Child(root, "LevelName", typeof(RectTransform)).AddComponent<TextMeshProUGUI>());
            screen.StartButton = Child(root, "StartButton", typeof(RectTransform)).AddComponent<AlphaFade>();
            screen.StartButton.gameObject.AddComponent<Button>().onClick.AddListener(screen.FinalizeEquipment);
            (screen.MapInfo, screen.NoGemstonesInfo) = (Child(root, "MapInfo"), Fader(root, "NoGemstones"));
            screen.CountDownAlert = root.AddComponent<AudioSource>();

            // The level's end: flying into the teleporter changes to the next level of the list.
            var end = new GameObject("Teleporter", typeof(BoxCollider));
            end.transform.position = new Vector3(-24, 0, 0);
            end.GetComponent<BoxCollider>().isTrigger = true;
            var teleporter = end.AddComponent<HODLTeleporter>();
            var zone = end.AddComponent<TriggerZone>();
            zone.PlayerOnly = true;
            zone.triggerobject_enter.AddListener(teleporter.HidePlayer);
            zone.triggerobject_enter.AddListener(teleporter.ChangeScene);
            return screen;
        }
    }
}
