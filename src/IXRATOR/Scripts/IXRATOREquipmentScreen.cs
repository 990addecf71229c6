/*
 * Pre-level equipment screen that keeps the gemstone inventory, four main slots, their four mirror
 * slots, a preview ship and the player's live ship in step. The wallet response refills the
 * inventory and puts gems back into slots whose IDs were saved in PlayerPrefs. Show, AllowStart
 * and FinalizeEquipment must run in that order. Show resets the screen, AllowStart starts a
 * 60-second countdown, and FinalizeEquipment writes the chosen items into the Equipment asset and
 * PlayerPrefs, either from a button or when the timer ends. Gems picked up during play are slotted
 * through the collect event. AutoSocket upgrades each slot to the rarest matching gem.
 */
using Essentials.UI.UIElements;
using Sollevik.Core.SollevikAttributes;
using Sollevik.MasterScene;
using Sollevik.Metaball;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IXRATOREquipmentScreen : MonoBehaviour
{
    public Inventory GemstoneInventory;

    public GameObject UIPlayerShip;

    /// <summary>
    /// These gems are only added to the inventory when running in the editor.
    /// </summary>
    public List<IXRATORGemstone> TestGemstones;

    /// <summary>
    /// Main slots; each one has an Alternate_ slot below that mirrors its item.
    /// </summary>
    public InventorySlot AttackSlot;
    public InventorySlot SpellSlot_1;
    public InventorySlot SpellSlot_2;
    public InventorySlot DefenseSlot;

    public InventorySlot Alternate_AttackSlot;
    public InventorySlot Alternate_SpellSlot_1;
    public InventorySlot Alternate_SpellSlot_2;
    public InventorySlot Alternate_DefenseSlot;

    public AlphaFade Fader;

    public TextMeshProUGUI InfoText;
    public TextMeshProUGUI TimerText;

    public TextMeshProUGUI LevelNameText;
    public AlphaFade StartButton;
    public GameObject MapInfo;
    public AlphaFade NoGemstonesInfo;

    public AudioSource CountDownAlert;

    private void Start()
    {
        // In the editor, test gemstones fill the inventory so the screen can be used without
        // wallet data.
        if (Application.isEditor)
        {
            for (int i = 0; i < TestGemstones.Count; i++)
            {
                GemstoneInventory.AddItem(TestGemstones[i], 0);
            }
        }

        // Each slot change equips the preview ship and copies the item into the paired slot.
        // OnDestroy removes the wallet and collect handlers again, but not these slot handlers.
        AttackSlot._onItemChanged += AttackSlot__onItemChanged;
        DefenseSlot._onItemChanged += DefenseSlot__onItemChanged;
        SpellSlot_1._onItemChanged += SpellSlot_1__onItemChanged;
        SpellSlot_2._onItemChanged += SpellSlot_2__onItemChanged;
        Alternate_AttackSlot._onItemChanged += Alternate_AttackSlot__onItemChanged;
        Alternate_DefenseSlot._onItemChanged += Alternate_DefenseSlot__onItemChanged;
        Alternate_SpellSlot_1._onItemChanged += Alternate_SpellSlot_1__onItemChanged;
        Alternate_SpellSlot_2._onItemChanged += Alternate_SpellSlot_2__onItemChanged;

        IXRATORRestService.OnRetrieveWalletData += IXRATORRestService_OnRetrieveWalletData;

        ItemCollectible.OnCollectEvent += ItemCollectible_OnCollectEvent;
    }



    /// <summary>
    /// Puts a collected gem on the player's ship. A core or defense gem always replaces the current
    /// one, and the old item goes back to the inventory. A spell fills the first empty spell slot.
    /// When both spell slots are taken, targetSpellSlot picks which one to replace. It is
    /// incremented before the check, so the first overflow replaces slot 2 (count 1, odd), the next
    /// replaces slot 1 (count 2, even), and so on.
    /// </summary>
    private void ItemCollectible_OnCollectEvent(BasicItem item, Player player)
    {
        // The old item is put back into the inventory before the slot is cleared, so the replaced
        // gem is not lost.
        if (item.itemType == ItemType.Cores)
        {
            GemstoneInventory.AddItem(AttackSlot.ITEM, 0);
            AttackSlot.RemoveItem();
            AttackSlot.setItem(item);
            GamePlayStatics.CurrentPlayer.ship.EquipItem(AttackSlot.ITEM, "MainCore", 0);
        }
        if (item.itemType == ItemType.Defense)
        {
            GemstoneInventory.AddItem(DefenseSlot.ITEM, 0);
            DefenseSlot.RemoveItem();
            DefenseSlot.setItem(item);
            GamePlayStatics.CurrentPlayer.ship.EquipItem(DefenseSlot.ITEM, "DefenseCore", 0);
        }
        if(item.itemType == ItemType.Spell)
        {
            // An invalid item marks an empty slot.
            if (!SpellSlot_1.ITEM.Validate)
            {
                SpellSlot_1.setItem(item);
                GamePlayStatics.CurrentPlayer.ship.EquipItem(SpellSlot_1.ITEM, "Spell_1", 0);
            }
            else if (!SpellSlot_2.ITEM.Validate)
            {
                SpellSlot_2.setItem(item);
                GamePlayStatics.CurrentPlayer.ship.EquipItem(SpellSlot_2.ITEM, "Spell_2", 0);
            }
            else
            {
                targetSpellSlot++;
                if (targetSpellSlot % 2 == 0)
                {
                    GemstoneInventory.AddItem(SpellSlot_1.ITEM, 0);
                    SpellSlot_1.RemoveItem();
                    SpellSlot_1.setItem(item);
                    GamePlayStatics.CurrentPlayer.ship.EquipItem(SpellSlot_1.ITEM, "Spell_1", 0);
                }
                else
                {
                    GemstoneInventory.AddItem(SpellSlot_2.ITEM, 0);
                    SpellSlot_2.RemoveItem();
                    SpellSlot_2.setItem(item);
                    GamePlayStatics.CurrentPlayer.ship.EquipItem(SpellSlot_2.ITEM, "Spell_2", 0);
                }
            }

        }
        // Called once after any branch, so the player refreshes with the final slot contents.
        GamePlayStatics.CurrentPlayer.UpdateEquipment();
    }

    /// <summary>
    /// Resets the screen for a new level: it shows the preview ship, regenerates its metaballs,
    /// shows the "generating" text, hides the start button and map info, and clears EquipingDone so
    /// the countdown can finalize again.
    /// </summary>
    internal void Show(string levelName)
    {
        UIPlayerShip.SetActive(true);
        // The true flag also finds generators on inactive children, so every part of the preview
        // ship is rebuilt.
        MetaballGenerator[] metaballs = UIPlayerShip.GetComponentsInChildren<MetaballGenerator>(true);
        for (int i = 0; i < metaballs.Length; i++)
        {
            // Each generator is cleaned before it regenerates, so no old geometry stays behind.
            metaballs[i].CleanUp();
            metaballs[i]._Generate();
        }
        LevelNameText.text = levelName;
        Fader.Show();

        TimerText.text = "GENERATING DIMENSION...";
        InfoText.GetComponent<AlphaFade>().Show();
        StartButton.gameObject.SetActive(false);

        MapInfo.SetActive(false);
        EquipingDone = false;
        // Slots are redrawn because their items may have changed while the screen was hidden, for
        // example through FinalizeEquipment or wallet data.
        AttackSlot.RefreshItem();
        DefenseSlot.RefreshItem();
        SpellSlot_1.RefreshItem();
        SpellSlot_2.RefreshItem();
    }

    /// <summary>
    /// Counts spell pickups made while both spell slots are full; its parity picks the slot to
    /// replace.
    /// </summary>
    int targetSpellSlot = 0;
    internal void Hide()
    {
        Fader.Hide();
        UIPlayerShip.SetActive(false);

    }

    /// <summary>
    /// Every slot handler works the same way. It equips the changed slot's item on the preview ship
    /// under the slot's equipment key, if a ShipController is found. It then moves the item into
    /// the paired slot through its ItemContainer.
    /// </summary>
    private void DefenseSlot__onItemChanged(InventorySlot caller)
    {
        ShipController controller = UIPlayerShip.GetComponentInChildren<ShipController>();
        if (controller)
        {
            controller.EquipItem(DefenseSlot.ITEM, "DefenseCore", 0);
        }

        // The paired slot is cleared before the item is set, so it never holds two items.
        Alternate_DefenseSlot.ItemContainer.removeItem();
        Alternate_DefenseSlot.ItemContainer.setItem(DefenseSlot.ITEM);
    }
    private void Alternate_DefenseSlot__onItemChanged(InventorySlot caller)
    {
        ShipController controller = UIPlayerShip.GetComponentInChildren<ShipController>();
        if (controller)
        {
            controller.EquipItem(Alternate_DefenseSlot.ITEM, "DefenseCore", 0);
        }

        DefenseSlot.ItemContainer.removeItem();
        DefenseSlot.ItemContainer.setItem(Alternate_DefenseSlot.ITEM);
    }


    private void AttackSlot__onItemChanged(InventorySlot caller)
    {
        ShipController controller = UIPlayerShip.GetComponentInChildren<ShipController>();
        if (controller)
        {
            controller.EquipItem(AttackSlot.ITEM, "MainCore", 0);
        }

        Alternate_AttackSlot.ItemContainer.removeItem();
        Alternate_AttackSlot.ItemContainer.setItem(AttackSlot.ITEM);
    }

    private void Alternate_AttackSlot__onItemChanged(InventorySlot caller)
    {
        ShipController controller = UIPlayerShip.GetComponentInChildren<ShipController>();
        if (controller)
        {
            controller.EquipItem(Alternate_AttackSlot.ITEM, "MainCore", 0);
        }

        AttackSlot.ItemContainer.removeItem();
        AttackSlot.ItemContainer.setItem(Alternate_AttackSlot.ITEM);
    }

    private void SpellSlot_1__onItemChanged(InventorySlot caller)
    {
        ShipController controller = UIPlayerShip.GetComponentInChildren<ShipController>();
        if (controller)
        {
            controller.EquipItem(SpellSlot_1.ITEM, "Spell_1", 0);
        }

        Alternate_SpellSlot_1.ItemContainer.removeItem();
        Alternate_SpellSlot_1.ItemContainer.setItem(SpellSlot_1.ITEM);

    }



    private void SpellSlot_2__onItemChanged(InventorySlot caller)
    {
        ShipController controller = UIPlayerShip.GetComponentInChildren<ShipController>();
        if (controller)
        {
            controller.EquipItem(SpellSlot_2.ITEM, "Spell_2", 0);
        }

        Alternate_SpellSlot_2.ItemContainer.removeItem();
        Alternate_SpellSlot_2.ItemContainer.setItem(SpellSlot_2.ITEM);
    }


    private void Alternate_SpellSlot_1__onItemChanged(InventorySlot caller)
    {
        ShipController controller = UIPlayerShip.GetComponentInChildren<ShipController>();
        if (controller)
        {
            controller.EquipItem(Alternate_SpellSlot_1.ITEM, "Spell_1", 0);
        }

        SpellSlot_1.ItemContainer.removeItem();
        SpellSlot_1.ItemContainer.setItem(Alternate_SpellSlot_1.ITEM);

        // Both main spell slots are refreshed after a change from an alternate spell slot.
        SpellSlot_1.RefreshItem();
        SpellSlot_2.RefreshItem();
    }

    private void Alternate_SpellSlot_2__onItemChanged(InventorySlot caller)
    {
        ShipController controller = UIPlayerShip.GetComponentInChildren<ShipController>();
        if (controller)
        {
            controller.EquipItem(Alternate_SpellSlot_2.ITEM, "Spell_2", 0);
        }

        SpellSlot_2.ItemContainer.removeItem();
        SpellSlot_2.ItemContainer.setItem(Alternate_SpellSlot_2.ITEM);

        SpellSlot_1.RefreshItem();
        SpellSlot_2.RefreshItem();
    }

    /// <summary>
    /// Called once level generation is ready. It swaps the info text for the start button, shows
    /// the map info, warns when the inventory holds no valid gem, and starts the countdown.
    /// </summary>
    internal void AllowStart()
    {
        InfoText.GetComponent<AlphaFade>().Hide();
        StartButton.Show();

        MapInfo.SetActive(true);


        // The warning is optional; if it is not assigned, the inventory scan is skipped.
        if (NoGemstonesInfo != null)
        {
            bool found = false;
            for (int i = 0; i < GemstoneInventory.Items.Count; i++)
            {
                // The scan stops at the first valid item; an inventory that is empty or holds only
                // invalid entries shows the warning.
                if (GemstoneInventory.Items[i].Validate)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                NoGemstonesInfo.Show();
            }
            else
            {
                NoGemstonesInfo.Hide();
            }
        }


        StartCoroutine(startTimer());
    }
    /// <summary>
    /// Counts down from 60 in one-second steps and then finalizes the equipment, unless that was
    /// already done.
    /// </summary>
    IEnumerator startTimer()
    {
        int count = 60;
        while (count > 0)
        {
            TimerText.text = "DIMENSION STARTING IN " + count;

            // count is decremented before the check, so the alert plays in the last ten seconds,
            // while the shown number goes from 10 to 1. Pitch is 1.25 - 0.05 * count: the shown 10
            // gives count 9 and pitch 0.80, and the shown 1 gives count 0 and pitch 1.25.
            if (--count < 10)
            {
                CountDownAlert.pitch = 0.75f + (0.5f - count * 0.05f);
                CountDownAlert.Play();
            }
            yield return new WaitForSeconds(1f);
        }

        // FinalizeEquipment also stops this coroutine, so this guard is for the case where
        // EquipingDone was set some other way.
        if (!EquipingDone)
        {
            FinalizeEquipment();
        }
    }

    /// <summary>
    /// Puts the rarest gem of each kind into its slot. It collects the items of all child
    /// inventories, keeps the valid ones, and sorts them from highest to lowest rarity. Only the
    /// first (rarest) core and defense gem are compared with their slot. The first spell is
    /// compared with slot 1 and the second with slot 2. A swap happens only when the gem is
    /// strictly rarer than the slot's item. The slot's old item then goes into the inventory
    /// position the gem left.
    /// </summary>
    public void AutoSocket()
    {
        // The true flag includes inactive inventories, so gems in hidden inventory pages are also
        // considered.
        Inventory[] invs = GetComponentsInChildren<Inventory>(true);
        List<InventoryItemManifest> Items = new List<InventoryItemManifest>();
        for (int i = 0; i < invs.Length; i++)
        {
            Items.AddRange(invs[i].GetItemManifests());
        }

        // OrderBy followed by Reverse gives descending rarity; gems of equal rarity end up in
        // reverse inventory order.
        List<InventoryItemManifest> sortedData = Items.Where(m => m.IsItemValid).OrderBy(m => m.Item.DownCast<IXRATORGemstone>().Rarity).Reverse().ToList();

        bool isFirstCore = false;
        bool isFirstShield = false;
        bool isFirstSpell_1 = false;
        bool isFirstSpell_2 = false;

        foreach (InventoryItemManifest _item in sortedData)
        {
            if (_item.Item.itemType == ItemType.Cores && !isFirstCore)
            {
                // The current slot item is kept before the swap, so it can go back into the gem's
                // old inventory position.
                BasicItem Slot = AttackSlot.ITEM;


                if (_item.Item.DownCast<IXRATORGemstone>().Rarity > Slot.DownCast<IXRATORGemstone>().Rarity)
                {
                    _item.InventoryItemBelongs.RemoveItem(_item.InventoryPositionIndex);
                    AttackSlot.RemoveItem();

                    _item.InventoryItemBelongs.AddItem(Slot, _item.InventoryPositionIndex);
                    AttackSlot.setItem(_item.Item);

                    GamePlayStatics.CurrentPlayer.ship.EquipItem(AttackSlot.ITEM, "MainCore", 0);
                }

                // Set even when no swap happened. Lower-rarity cores later in the list would not
                // win anyway, so they are not checked.
                isFirstCore = true;
            }
            else if (_item.Item.itemType == ItemType.Defense && !isFirstShield)
            {
                BasicItem Slot = DefenseSlot.ITEM;


                if (_item.Item.DownCast<IXRATORGemstone>().Rarity > Slot.DownCast<IXRATORGemstone>().Rarity)
                {
                    _item.InventoryItemBelongs.RemoveItem(_item.InventoryPositionIndex);
                    DefenseSlot.RemoveItem();

                    _item.InventoryItemBelongs.AddItem(Slot, _item.InventoryPositionIndex);
                    DefenseSlot.setItem(_item.Item);

                    GamePlayStatics.CurrentPlayer.ship.EquipItem(DefenseSlot.ITEM, "DefenseCore", 0);
                }

                isFirstShield = true;

            }
            else if (_item.Item.itemType == ItemType.Spell && !isFirstSpell_1)
            {
                BasicItem Slot = SpellSlot_1.ITEM;


                if (_item.Item.DownCast<IXRATORGemstone>().Rarity > Slot.DownCast<IXRATORGemstone>().Rarity)
                {
                    _item.InventoryItemBelongs.RemoveItem(_item.InventoryPositionIndex);
                    SpellSlot_1.RemoveItem();

                    _item.InventoryItemBelongs.AddItem(Slot, _item.InventoryPositionIndex);
                    SpellSlot_1.setItem(_item.Item);

                    GamePlayStatics.CurrentPlayer.ship.EquipItem(SpellSlot_1.ITEM, "Spell_1", 0);
                }

                isFirstSpell_1 = true;
            }
            else if (_item.Item.itemType == ItemType.Spell && !isFirstSpell_2)
            {
                BasicItem Slot = SpellSlot_2.ITEM;


                if (_item.Item.DownCast<IXRATORGemstone>().Rarity > Slot.DownCast<IXRATORGemstone>().Rarity)
                {
                    _item.InventoryItemBelongs.RemoveItem(_item.InventoryPositionIndex);
                    SpellSlot_2.RemoveItem();

                    _item.InventoryItemBelongs.AddItem(Slot, _item.InventoryPositionIndex);
                    SpellSlot_2.setItem(_item.Item);

                    GamePlayStatics.CurrentPlayer.ship.EquipItem(SpellSlot_2.ITEM, "Spell_2", 0);
                }

                isFirstSpell_2 = true;
            }
        }
    }

    /// <summary>
    /// Counts valid gems in active child inventories plus each filled main slot. Unlike AutoSocket,
    /// GetComponentsInChildren is called without includeInactive here, so inventories on inactive
    /// objects are not counted.
    /// </summary>
    public int GetGemstoneCount()
    {
        Inventory[] invs = GetComponentsInChildren<Inventory>();
        List<InventoryItemManifest> Items = new List<InventoryItemManifest>();
        for (int i = 0; i < invs.Length; i++)
        {
            Items.AddRange(invs[i].GetItemManifests());
        }

        // Sorting does not change the count; only the filter on IsItemValid matters.
        List<InventoryItemManifest> sortedData = Items.Where(m => m.IsItemValid).OrderBy(m => m.Item.DownCast<IXRATORGemstone>().Rarity).Reverse().ToList();

        int count = 0;
        foreach (InventoryItemManifest _item in sortedData)
        {
            count++;
        }
        // Only the four main slots are counted, because the alternate slots mirror the same items.
        if (AttackSlot.ITEM.Validate)
        {
            count++;
        }
        if (DefenseSlot.ITEM.Validate)
        {
            count++;
        }
        if (SpellSlot_1.ITEM.Validate)
        {
            count++;
        }
        if (SpellSlot_2.ITEM.Validate)
        {
            count++;
        }

        return count;
    }

    /// <summary>
    /// True once the chosen equipment has been written. Show resets it, and the countdown checks
    /// it.
    /// </summary>
    public bool EquipingDone;
    /// <summary>
    /// Hides the screen and copies the four main slot items into the shared Equipment asset so they
    /// survive the level load. It also saves each item's NFTID under the PlayerPrefs keys that the
    /// wallet handler later reads to put gems back into their slots.
    /// </summary>
    public void FinalizeEquipment()
    {
        Hide();
        EquipingDone = true;

        Equipment.GetEquipment.MainCore = AttackSlot.ITEM;
        Equipment.GetEquipment.DefenseCore = DefenseSlot.ITEM;
        Equipment.GetEquipment.Spell1 = SpellSlot_1.ITEM;
        Equipment.GetEquipment.Spell2 = SpellSlot_2.ITEM;

        //Save equipment to memory
        PlayerPrefs.SetInt("Attack", AttackSlot.ITEM.DownCast<IXRATORGemstone>().NFTID);
        PlayerPrefs.SetInt("Defense", DefenseSlot.ITEM.DownCast<IXRATORGemstone>().NFTID);
        PlayerPrefs.SetInt("Spell1", SpellSlot_1.ITEM.DownCast<IXRATORGemstone>().NFTID);
        PlayerPrefs.SetInt("Spell2", SpellSlot_2.ITEM.DownCast<IXRATORGemstone>().NFTID);

        // Stops the countdown, so finalizing by hand does not lead to a second finalize when the
        // timer runs out.
        StopAllCoroutines();
    }

    /// <summary>
    /// Rebuilds the inventory from a wallet response. Responses for other asset types are ignored.
    /// </summary>
    private void IXRATORRestService_OnRetrieveWalletData(IXRATORRestService.RequestResponse obj)
    {
        if (obj.assetType != "Gem Fighter")
            return;

        // Inventory and slots are cleared first. A failed request therefore leaves everything
        // empty rather than stale.
        GemstoneInventory.RemoveAllItems();
        AttackSlot.RemoveItem();
        DefenseSlot.RemoveItem();
        SpellSlot_1.RemoveItem();
        SpellSlot_2.RemoveItem();

        int gemCount = 0;
        // -1 is the default, which means no saved gem for that slot.
        int attack = PlayerPrefs.GetInt("Attack", -1);
        int def = PlayerPrefs.GetInt("Defense", -1);
        int spell1 = PlayerPrefs.GetInt("Spell1", -1);
        int spell2 = PlayerPrefs.GetInt("Spell2", -1);

        List<IXRATORGemstone> _items = new List<IXRATORGemstone>();

        if (obj.success)
        {
            foreach (KeyValuePair<string, object> item in obj.GetAssetList())
            {
                string key = item.Key;
                Dictionary<string, object> data = item.Value as Dictionary<string, object>;

                IXRATORGemstone gem = IXRATORGemstoneConverter.ConvertToIXRATORGemstone(key, data);

                // A gem whose ID matches a saved slot goes straight back into that slot; the slots
                // are checked in order attack, defense, spell 1, spell 2. All other gems go to the
                // inventory list.
                if (attack == gem.NFTID)
                    AttackSlot.setItem(gem);
                else if (def == gem.NFTID)
                    DefenseSlot.setItem(gem);
                else if (spell1 == gem.NFTID)
                    SpellSlot_1.setItem(gem);
                else if (spell2 == gem.NFTID)
                    SpellSlot_2.setItem(gem);
                else
                    _items.Add(gem);

                gemCount++;
            }

        }

        // Remaining gems are added from highest to lowest rarity, each at position 0.
        List<IXRATORGemstone> sortedItems = _items.OrderBy(item => item.Rarity).Reverse().ToList();
        for (int i = 0; i < sortedItems.Count; i++)
        {
            GemstoneInventory.AddItem(sortedItems[i], 0);
        }

    }

    private void OnDestroy()
    {
        IXRATORRestService.OnRetrieveWalletData -= IXRATORRestService_OnRetrieveWalletData;

        ItemCollectible.OnCollectEvent -= ItemCollectible_OnCollectEvent;

    // The preview ship may already be destroyed, so its metaballs are only cleaned when it still
    // exists.
    if (UIPlayerShip)
        {
            MetaballGenerator[] metaballs = UIPlayerShip.GetComponentsInChildren<MetaballGenerator>(true);
            foreach (var _meta in metaballs)
            {
                _meta.CleanUp();
            }
        }
    }
}
