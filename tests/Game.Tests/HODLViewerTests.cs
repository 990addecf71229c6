/*
 * Exercises HODL UI and gameplay components, each built by hand. The NFT viewer is filled from
 * wallet data that the server process returns. Viewer assembles it with a two-slot inventory and a
 * multi-page wrapper whose extra pages are cloned from a template kept under a prefab root. The
 * story and tutorial test drives their pages through a helper that fades and then reads every
 * visible state as one string. The last test traces health and mana through the power buff and the
 * growing shield, one fixed step per hit.
 */
using System.Linq;
using Essentials.UI.UIElements;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class HODLViewerTests : EngineTest
    {
        /// <summary>
        /// One pointer event with no EventSystem is reused for every click.
        /// </summary>
        static readonly PointerEventData click = new PointerEventData(null);

        // The viewer with its two-slot inventory and pages, as the menu would hold it.
        static HODLNFTViewer Viewer()
        {
            EngineLoop.RegisterResource("HODLGemstoneTemplates", Host.Gemstones.BuildTemplates());
            var root = Add<InventoryRoot>("Viewer");
            root.ItemDragSlot = root.transform;
            var inventory = Add<Inventory>("Gems", root.transform);
            inventory.SlotCollection = inventory.transform;
            // Two slots per page, so three gems fill the first page and spill onto a cloned second
            // page.
            for (int i = 0; i < 2; i++) Add<InventorySlot>("Slot" + i, inventory.transform);
            var pages = root.gameObject.AddComponent<InventoryMultiPage>();
            (pages.BaseInventory, pages.AdditionalInventoryTemplate, pages.PageNumberText) = (inventory, Object.Instantiate(inventory, EngineLoop.CreatePrefabRoot("Prefabs").transform), Add<TextMeshProUGUI>("Page", root.transform));
            var viewer = root.gameObject.AddComponent<HODLNFTViewer>();
            (viewer.GemstoneInventory, viewer.MultiPageInventory, viewer.ViewerSlot, viewer.ViewerPoint) = (inventory, pages, Add<InventorySlot>("Shown", root.transform), Add<ItemSlot>("Stand"));
            (viewer.Highlighting, viewer.NoGemLayer) = (Add<AlphaFade>("Highlight", root.transform), Add<AlphaFade>("NoGems", root.transform));
            // The layer starts hidden, so the later wait proves the empty wallet switched it on.
            viewer.NoGemLayer.gameObject.SetActive(false);
            return viewer;
        }

        [Fact]
        public void The_NFT_viewer_fills_its_pages_with_the_wallets_gems_shows_the_clicked_one_and_the_empty_layer_for_an_empty_wallet()
        {
            var server = LoadHODLMenu(out int port);
            try
            {
                foreach (var id in new[] { 7, 8, 9 })
                    new System.Net.Http.HttpClient().PostAsync($"http://127.0.0.1:{port}/stand-in/nfts?wallet=0xGEMS&id={id}&color=Fire&shape=Round&clarity=VSI&cut=Good&carat=1", null).Result.EnsureSuccessStatusCode();
                var viewer = Viewer(); // beside the menu
                var inventory = viewer.GemstoneInventory;
                void Retrieve(string wallet)
                {
                    HODLRestService.Instance.runtime.GlobalVars.Wallet = wallet; // as the login leaves it
                    Object.FindObjectOfType<HODLController>().RetrieveWalletData("Gem Fighter");
                }

                Retrieve("0xGEMS");
                RunUntil(() => inventory.GetSlot(0).ITEM.Validate, 30);
                // Inactive slots are included, so the gems of every page are listed, in the order
                // 7, 8, 9.
                Assert.Equal(new[] { 7, 8, 9 }, viewer.GetComponentsInChildren<InventorySlot>(true).Select(s => s.ITEM).OfType<HODLGemstone>().Select(g => g.NFTID));

                viewer.MultiPageInventory.NextPage();
                // With two slots per page, gem 9 is the only item on the second page.
                var slot = viewer.GetComponentsInChildren<InventorySlot>().Single(s => s.ITEM is HODLGemstone { NFTID: 9 });
                slot.OnPointerClick(click);
                Assert.Same(slot.ITEM, viewer.ViewerPoint.Item);
                Assert.Equal(9, viewer.ViewerPoint.GetComponentInChildren<HODLGemstoneObject>().InitialSeed);
                Assert.Same(slot.transform, viewer.Highlighting.transform.parent);

                Retrieve("0xEMPTY");
                RunUntil(() => viewer.NoGemLayer.gameObject.activeSelf, 30);
                // The empty wallet leaves every inventory item invalid rather than removing the
                // items.
                Assert.All(inventory.Items, item => Assert.False(item.Validate));
            }
            finally
            {
                server.Kill();
            }
        }

        [Fact]
        public void The_story_fades_in_the_chosen_page_with_its_toggle_and_buttons_and_the_tutorial_swaps_its_page_and_wraps_around()
        {
            HODLStory story = null;
            HODLTutorial tutorial = null;
            LoadScene("Story", () =>
            {
                var root = new GameObject("Menu").transform;
                story = Add<HODLStory>("Story", root);
                for (int i = 0; i < 3; i++)
                {
                    story.Pages.Add(Add<AlphaFade>("Page" + i, root));
                    story.SelectionToggles.Add(Add<Toggle>("Dot" + i, root));
                }
                (story.PreviousButton, story.NextButton) = (Add<Button>("Previous", root), Add<Button>("Next", root));
                tutorial = Add<HODLTutorial>("Tutorial", root);
                (tutorial.PageNumberLabel, tutorial.PageTitle, tutorial.PageText) = (Add<TextMeshProUGUI>("Number", root), Add<TextMeshProUGUI>("Title", root), Add<TextMeshProUGUI>("Text", root));
                (tutorial.PageImage, tutorial.PageRawImage) = (Add<Image>("Image", root), Add<RawImage>("Video", root));
                tutorial.Pages.Add(new HODLTutorial.Page { Title = "Fly", Text = "WASD", RawImage = new Texture2D(2, 2) });
                tutorial.Pages.Add(new HODLTutorial.Page { Title = "Shoot", Text = "Space" });
                root.gameObject.SetActive(false); // closed until opened
            });
            var menu = story.transform.parent.gameObject;
            string Shown(int page)
            {
                EngineLoop.Run(1f);
                Assert.True(story.SelectionToggles[page].isOn);
                // After a second of fading, the string holds each page's alpha (0 when inactive),
                // both button states, the tutorial's labels and whether its video image shows.
                return string.Join(" ", story.Pages.Select(p => p.gameObject.activeSelf ? p.GetComponent<CanvasGroup>().alpha : 0)) + $" {story.PreviousButton.interactable} {story.NextButton.interactable}"
                    + $" {tutorial.PageNumberLabel.text} {tutorial.PageTitle.text} {tutorial.PageText.text} {tutorial.PageRawImage.gameObject.activeSelf}";
            }

            menu.SetActive(true);
            Assert.Equal("1 0 0 False True 01 Fly WASD True", Shown(0));
            story.NextPage();
            tutorial.NextPage();
            Assert.Equal("0 1 0 True True 02 Shoot Space False", Shown(1));
            // The toggle jumps to the third and last page, which disables Next. With two tutorial
            // pages, the next page wraps from 02 back to 01.
            story.SelectionToggles[2].OnPointerClick(click);
            tutorial.NextPage(); // wraps around
            Assert.Equal("0 0 1 True False 01 Fly WASD True", Shown(2));
            story.PreviousPage();
            tutorial.NextPage();
            Assert.Equal("0 1 0 True True 02 Shoot Space False", Shown(1));
            menu.SetActive(false);
            // Reopening the menu resets both the story and the tutorial to their first page.
            menu.SetActive(true);
            Assert.Equal("1 0 0 False True 01 Fly WASD True", Shown(0));
        }

        [Fact]
        public void The_HODL_power_buff_fills_the_mana_and_quarters_the_damage_while_it_lasts_and_the_growing_shield_pays_damage_with_mana()
        {
            GameobjectData ship = null;
            GrowingShield shield = null;
            HODLPowerBuff power = null;
            LoadScene("Dock", () =>
            {
                ship = Add<GameobjectData>("Ship", null, typeof(ShipController));
                ship.Manaregeneration_Second = 60;
                ship.gameObject.AddComponent<ProceduralContent>().Key = "Hull";
                shield = Add<GrowingShield>("Shield", ship.transform);
                (shield.ShieldMaterial, shield.ManaRegenerationMultiplier) = (new Material(), 0.5f);
                power = Add<HODLPowerBuff>("Power", EngineLoop.CreatePrefabRoot("Buffs").transform);
                (power.BuffIdentifier, power.Duration) = ("HODL", 1);
            });
            var dome = ship.GetComponentInChildren<ProceduralContentCaller>(true);
            // The dome copies the ship's content key and takes the shield's material as its
            // override.
            Assert.Equal(("Hull", shield.ShieldMaterial), (dome.Key, dome.MaterialOverride[0]));
            (float, float) Hit(float damage, float mana)
            {
                ship.Mana = mana;
                ship.DoDamage(damage, null);
                EngineLoop.Step(Time.fixedDeltaTime);
                return (ship.Health, ship.Mana);
            }

            power.ApplyInstancedBuff(ship); // as its power-up's pickup does
            // The buff quarters 40 damage to 10, so the ship started at 100 health, and it fills
            // the mana to 100.
            Assert.Equal((90f, 100f), Hit(40, 0));
            EngineLoop.Run(1.1f);
            // After the 1 second duration, 20 damage lands in full (90 − 20 = 70), and one step
            // regenerates 1 mana from 0.
            Assert.Equal((70f, 1f), Hit(20, 0));

            shield.ActivateAbility();
            // The shield pays the 50 damage from 60 mana, so health stays 70. The 10 mana left
            // gains 0.5, half the earlier step's regeneration under the 0.5 multiplier.
            Assert.Equal((70f, 10.5f), Hit(50, 60));
            // 10.5 mana cannot cover 30, so health takes all 30 (70 → 40) while the mana empties,
            // then regains 0.5.
            Assert.Equal((40f, 0.5f), Hit(30, ship.Mana)); // more than the mana left
            shield.DeactivateAbility();
            // Without the shield, damage and regeneration are full again: 40 − 10 = 30 and 5 + 1 =
            // 6.
            Assert.Equal((30f, 6f), Hit(10, 5));
            Assert.False(dome.gameObject.activeSelf);
        }
    }
}
