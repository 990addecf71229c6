/*
 * Plays the host's first level through three tests. The first serves wallet gems from a local HTTP
 * server and checks how the equipment screen sorts and restores them and how it mirrors its
 * sockets on the UI ship, autosockets, counts down, saves, and puts a collected gem into the live
 * ship. The second checks that generation holds back the start button and that the start applies
 * the socketed gem, then follows the teleporter to the second level. The third builds a hub scene
 * by hand to walk the level queue, random levels and the finalizer's two modes. Every
 * equipment-screen lookup goes through StartLevel.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using PritaRel.Basics;
using Sollevik.MasterScene;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class IXRATORLevelTests : EngineTest
    {
        // The host's first level, the player's part left to the test.
        static IXRATOREquipmentScreen StartLevel()
        {
            StartInFirstLevel();
            // DestroyImmediate removes the component at once, before any later frame can read
            // player input from it.
            Object.DestroyImmediate(Object.FindObjectOfType<HostPlayerInput>());
            // Looked up after the level loads, so the screen returned belongs to the running
            // level.
            return Object.FindObjectOfType<IXRATOREquipmentScreen>();
        }

        /// <summary>
        /// Reads the item in the first core of the named group on a ship's ShipController; the UI
        /// ship and the live player ship are both read this way.
        /// </summary>
        static BasicItem Slot(GameObject ship, string group) => ship.GetComponent<ShipController>().CoreGroups[group][0].Item;
        /// <summary>
        /// The cast throws InvalidCastException for any item that is not a HODLGemstone, so only
        /// use it on slots expected to hold a gem.
        /// </summary>
        static int Id(BasicItem item) => ((HODLGemstone)item).NFTID;

        [Fact]
        public void The_equipment_screen_sorts_the_wallets_gems_restores_and_mirrors_its_sockets_on_the_UI_ship_autosockets_the_rarest_counts_down_saves_the_equipment_and_equips_a_collected_gem_into_the_live_ship()
        {
            // The server process is killed in the finally block, so a failed assertion does not
            // leave it running.
            var server = StartServers(out int port);
            string url = Scenes.GameServer = "http://127.0.0.1:" + port; // the master scene's service asks it
            try
            {
                // Rarity follows clarity: FL (2) beats VVSI (4), VSI (3), SI (5) and I (1), in
                // that order.
                foreach (var (id, color, clarity) in new[] { (1, "Fire", "I"), (2, "Fire", "FL"), (3, "Ice", "VSI"), (4, "Wind", "VVSI"), (5, "Ice", "SI") })
                    new System.Net.Http.HttpClient().PostAsync($"{url}/stand-in/nfts?wallet=0xIX&id={id}&color={color}&shape=Round&clarity={clarity}&cut=Poor&carat=0.75", null).Wait();
                PlayerPrefs.SetInt("Defense", 3); // socketed in an earlier run
                var screen = StartLevel();
                var ui = screen.UIPlayerShip;
                var service = HODLRestService.Instance;
                service.runtime.GlobalVars.Wallet = "0xIX"; // as a login leaves it
                // The wallet fetch runs as a coroutine on the service itself, so it only advances
                // while the engine loop is stepped.
                service.StartCoroutine(service._RetrieveWalletDataRestAPI("Gem Fighter"));

                // The restored defense gem only becomes valid once the wallet data has arrived, so
                // this marks the end of the fetch.
                RunUntil(() => screen.DefenseSlot.ITEM.Validate, 30);
                // A non-gem maps to 0, so an emptied slot reads as 0 among the first four entries.
                int[] Inventory() => screen.GemstoneInventory.Items.Select(i => i is HODLGemstone g ? g.NFTID : 0).Take(4).ToArray();
                // Gem 3 is missing because the Defense key restores it into the defense socket
                // instead of the inventory.
                Assert.Equal(new[] { 2, 4, 5, 1 }, Inventory()); // by rarity

                screen.AutoSocket(); // the rarest of each type, unless the socket holds a rarer one
                // Fire's rarest, 2, goes to attack and Wind's 4 goes to the spell slot. The
                // defense socket's 3 (VSI) beats the Ice gem 5 (SI), so 5 stays, and so does 1.
                Assert.Equal(new[] { 0, 0, 5, 1 }, Inventory());
                Assert.Equal((2, 3, 4), (Id(screen.AttackSlot.ITEM), Id(screen.DefenseSlot.ITEM), Id(screen.SpellSlot_1.ITEM))); // 3 restored
                // The UI ship shows the attack socket as its MainCore, the defense socket as its
                // DefenseCore, and the spell socket in the alternate spell slot.
                Assert.Equal((2, 3, 4), (Id(Slot(ui, "MainCore")), Id(Slot(ui, "DefenseCore")), Id(screen.Alternate_SpellSlot_1.ITEM)));

                // Joins the countdown text with the alert's pitch at two decimals, so one string
                // checks both.
                string Beep() => screen.TimerText.text + screen.CountDownAlert.pitch.ToString(" 0.00");
                RunUntil(() => screen.TimerText.text == "DIMENSION STARTING IN 11", 60);
                Assert.Equal("DIMENSION STARTING IN 11 1.00", Beep()); // the beeps rise under 10
                EngineLoop.Run(1f);
                // One second later the count reads 10 and the pitch has dropped to 0.80. By 1 it
                // has risen to 1.25.
                Assert.Equal("DIMENSION STARTING IN 10 0.80", Beep());
                RunUntil(() => screen.EquipingDone, 11);
                Assert.Equal("DIMENSION STARTING IN 1 1.25", Beep());
                // The saved equipment holds the same three gems the sockets showed.
                var equipment = Equipment.GetEquipment;
                Assert.Equal((2, 3, 4), (Id(equipment.MainCore), Id(equipment.DefenseCore), Id(equipment.Spell1)));
                // Each socket's gem id is stored under its own key, and -1 marks the empty second
                // spell slot.
                Assert.Equal("2 3 4 -1", string.Join(" ", new[] { "Attack", "Defense", "Spell1", "Spell2" }.Select(k => PlayerPrefs.GetInt(k))));

                // In the started level, a collected attack gem replaces the socketed one, which goes back to the inventory.
                EngineLoop.Step(Frame);
                var player = GamePlayStatics.CurrentPlayer;
                // A trigger sphere on an ItemSlot is what the player's ship collects.
                var drop = Add<ItemSlot>("Drop", null, typeof(SphereCollider));
                // Instantiate copies the template, so giving the copy NFTID 9 leaves the shared
                // template unchanged.
                var collected = Object.Instantiate(HODLGemstoneTemplates.Instance.Gemstones_Princess[0]);
                (collected.NFTID, drop.Item) = (9, collected);
                (drop.GetComponent<SphereCollider>().isTrigger, drop.transform.position) = (true, Vector3.down * 20);
                drop.gameObject.AddComponent<ItemCollectible>().PickupEffect = new GameObject("Sparks");
                // Moving the player onto the drop makes the ship overlap the trigger.
                player.transform.position = drop.transform.position;
                // A collected drop is deactivated, which ends the wait.
                RunUntil(() => !drop.gameObject.activeSelf, 1);
                Assert.Equal((9, 9), (Id(Slot(player.gameObject, "MainCore")), Id(screen.AttackSlot.ITEM)));
                // The replaced gem 2 goes back into the first free inventory place, index 0.
                Assert.Equal(new[] { 2, 0, 5, 1 }, Inventory());
            }
            finally
            {
                server.Kill();
            }
        }

        [Fact]
        public void The_first_level_generates_behind_the_equipment_screen_then_starts_with_the_socketed_gem_and_its_teleporter_changes_to_the_second_level()
        {
            int started = 0;
            // Counts level starts so the test can show the level only starts when the button is
            // pressed.
            IXRATORGameSystemController.OnLevelStarted += () => started++;
            var screen = StartLevel();
            var generator = Object.FindObjectOfType<ProceduralLevelGenerator>();
            var player = GamePlayStatics.CurrentPlayer;
            // Until generation finishes, the timer line shows the generating message and the level
            // name is already set.
            Assert.Equal(("GENERATING DIMENSION...", "Level_01"), (screen.TimerText.text, screen.LevelNameText.text));
            // Both are still false right after the start, so the wait below really waits for
            // generation.
            Assert.False(generator.GenerationFinished || screen.StartButton.gameObject.activeSelf);

            RunUntil(() => screen.StartButton.gameObject.activeSelf, 30);
            Assert.True(generator.GenerationFinished);
            var gem = Object.Instantiate(HODLGemstoneTemplates.Instance.Gemstones_Round[0]);
            screen.AttackSlot.setItem(gem); // as a drop into the socket sets it
            // The player stays inert and no level has started while the screen is open.
            Assert.False(player.Interactible || started > 0);

            screen.StartButton.GetComponent<Button>().onClick.Invoke();
            EngineLoop.Step(Frame);
            // The live ship gets the very gem instance that was socketed, not a copy.
            Assert.Same(gem, Slot(player.gameObject, "MainCore"));
            Assert.True(player.Interactible && started == 1);

            EngineLoop.Run(1f); // the change into the level is over
            player.transform.position = GameObject.Find("Teleporter").transform.position;
            // The player is deactivated once the teleporter takes it.
            RunUntil(() => !player.gameObject.activeSelf, 1);
            Assert.Same(Slot(player.gameObject, "DefenseCore"), Equipment.GetEquipment.DefenseCore); // the ship's shield, saved
            // This wait has no limit given, so it uses RunUntil's own default.
            RunUntil(() => MasterScene_Manager._CurrentScene == Scenes.SecondLevel);
        }

        [Fact]
        public void The_teleporter_walks_the_level_queue_to_the_win_scene_picks_random_levels_with_rising_difficulty_or_its_next_scene_and_the_finalizer_resets_the_difficulty()
        {
            // Filled in by the scene callback below, so they are declared here as null.
            HUD hud = null;
            HODLTeleporter teleporter = null;
            IXRATORFinalizeGame finalizer = null;
            var log = new List<string>();
            // Each sequence holds one timed event that logs its own name, so the log shows which
            // finalizer path ran.
            EventSequence Sequence(string name)
            {
                var sequence = Add<EventSequence>(name);
                sequence.TimedEvents = new[] { new TimedEvent { Event = new UnityEngine.Events.UnityEvent() } };
                sequence.TimedEvents[0].Event.AddListener(() => log.Add(name));
                return sequence;
            }
            // Empty scenes are enough, since only the manager's current scene name is checked.
            foreach (var name in new[] { "A", "B", "Win" }) EngineLoop.RegisterScene(name, () => { });
            LoadScene("Hub", () =>
            {
                // A 0.1 second transition lets each half-second Run inside Change finish a scene
                // change.
                Add<MasterScene_Manager>("Manager").TransistionDuration = 0.1f;
                hud = Add<HUD>("HUD");
                hud.LoadingMessage = new GameObject("Loading");
                Add<AudioManagement>("Audio").Mixer = new AudioMixer("Technical");
                var settings = Add<IXRATORGameSettings>("Settings");
                // The queue runs A, then B, then the win scene.
                settings.LevelList.AddRange(new[] { Scenes.Selector("A"), Scenes.Selector("B") });
                (settings.WinScene, settings.UseLevelQueue) = (Scenes.Selector("Win"), true);
                teleporter = Add<HODLTeleporter>("Teleporter");
                finalizer = Add<IXRATORFinalizeGame>("Finalizer");
                (finalizer.DefaultFinalizer, finalizer.SkipSumbission) = (Sequence("submit"), Sequence("skip"));
            });
            // Difficulty changes go into the same log, in order with the scene names.
            GamePlayStatics.Settings.DifficultySettings.OnDifficultyChanged += d => log.Add(d.ToString());
            void Change()
            {
                // Hiding the loading message first proves that ChangeScene itself shows it again.
                hud.LoadingMessage.SetActive(false);
                teleporter.ChangeScene();
                Assert.True(hud.LoadingMessage.activeSelf);
                EngineLoop.Run(0.5f);
                log.Add(MasterScene_Manager._CurrentScene);
            }

            // The three queued changes log A, B and Win.
            Change(); Change(); Change();
            GamePlayStatics.Settings.UseRandomLevels = true;
            // With random levels, each change first raises the difficulty, logging 4 before B and
            // 5 before A.
            Change(); Change();
            (teleporter.UseNextScene, teleporter.nextScene) = (true, Scenes.Selector("Win"));
            Change();
            // FinishedLoading is what hides the loading message again.
            teleporter.FinishedLoading();
            Assert.False(hud.LoadingMessage.activeSelf);

            // The default mode runs the submit sequence and resets the difficulty to -1. The skip
            // mode does the same with the skip sequence.
            finalizer.FinalizeGame();
            IXRATORFinalizeGame.Finalize = IXRATORFinalizeGame.FinalizeMode.SkipSubmission;
            finalizer.FinalizeGame();
            Assert.Equal("A B Win 4 B 5 A Win submit -1 skip -1", string.Join(" ", log));
        }
    }
}
