/*
 * Plays HODL runs against the server process that Menu starts and kills after the test body, even
 * when the body throws. Menu passes the body the menu's controller and the server port. Without
 * keepFlow the test acts for the player; with it, the host's own scripted flow plays. The tests
 * cover a paid easy run, a run left before any login, score and HUD in a bare scene, leaderboard
 * paging, and the host's full flow. Static score, difficulty, Energy cache and stored login
 * persist within a test, so each step's order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sollevik.MasterScene;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class HODLRunTests : EngineTest
    {
        // The host's HODL menu against the servers' stand-in; the test plays the player's part unless the host's flow is kept.
        static void Menu(Action<HODLController, int> play, bool keepFlow = false)
        {
            var server = LoadHODLMenu(out int port, keepFlow);
            try
            {
                play(Object.FindObjectOfType<HODLController>(), port);
            }
            finally { server.Kill(); }
        }

        // A new account through the game's own request; the service then holds its name and password.
        static void CreateAccount(string user)
        {
            bool created = false;
            var service = HODLRestService.Instance;
            service.StartCoroutine(service._CreateAccountRestAPIPOST(user, "hodl2moon", "hodl2moon", user + "@example.com", (ok, _, _) => created = ok));
            RunUntil(() => created, 30);
        }

        // A leaderboard row as the player reads it: rank, name, score, HODL and GEM rewards.
        static string Row(HODLLeaderboardEntry row) => string.Join(" ", row.Rank.text, row.Username.text, row.HighScore.text, row.Reward_HODL.text, row.Reward_GEM.text);

        // Leave in the level's leave menu, back to the game's menu (its controller after the run).
        static HODLController Leave()
        {
            EngineLoop.Run(3); // the change into the level is over
            Menus.menu.LeaveGane();
            RunUntil(() => MasterScene_Manager._CurrentScene == Host.Scenes.MainMenu, 30);
            EngineLoop.Run(2);
            return Object.FindObjectOfType<HODLController>();
        }

        [Fact]
        public void An_easy_run_spends_five_energy_through_the_server_and_runs_the_level_list_and_the_wallet_data_is_asked_for() => Menu((controller, port) =>
        {
            var board = Object.FindObjectOfType<HODLLeaderboard>();
            var statuses = new List<string>();
            HODLRestService.OnStatusTextChanged += statuses.Add;
            CreateAccount("ace");
            // The user's Energy (7, given by the stand-in), which the login reads into the asset cache.
            var give = UnityWebRequest.PostWwwForm($"http://127.0.0.1:{port}/stand-in/assets?username=ace&asset=Energy&qty=7", "").SendWebRequest();
            // The Energy must exist before the login, which reads it into the asset cache.
            RunUntil(() => give.isDone);
            controller.SetUsername("ace");
            controller.SetPassword("hodl2moon");
            controller.LoginUserPW(); // as the wizard's fields and its login button
            RunUntil(() => PlayerPrefs.GetString("username") == "ace", 30);

            var wallet = new List<string>();
            controller.RetrieveWalletDataSuccessfulSequence.TimedEvents[0].Event.AddListener(() => wallet.Add("ok"));
            controller.RetrieveWalletDataFailedSequence.TimedEvents[0].Event.AddListener(() => wallet.Add("failed"));
            controller.RetrieveWalletData("Gem Fighter");
            controller.RetrieveWalletData(""); // refused by the server: no asset type
            // Three answers come: the two requests above and the login's own. Order sorts them
            // with failed before ok, so arrival order does not matter.
            RunUntil(() => wallet.Count == 3, 30); // the login's own request too
            Assert.Equal(new[] { "failed", "ok", "ok" }, wallet.Order());

            controller.StartEasyGame();
            RunUntil(() => board.CurrentDifficulty == 1, 30);
            // The last three statuses are 3, 2 and 1. The cached Energy falls from the 7 given to
            // 2, so the easy run cost 5.
            Assert.Equal(new[] { "3", "2", "1" }, statuses.TakeLast(3));
            Assert.Equal((HODLDifficulty.Easy, 2f), (HODLController.CurrentDifficulty, HODLAssetDatabase.AssetDatabase["Energy"]));
            RunUntil(() => MasterScene_Manager._CurrentScene == Host.Scenes.FirstLevel); // the level list's first level
            bool answered = false;
            // The subscription is made only after the level loads, so only the level's own wallet
            // request can set answered.
            HODLRestService.OnRetrieveWalletData += _ => answered = true;
            RunUntil(() => Object.FindObjectOfType<IXRATOREquipmentScreen>().StartButton.gameObject.activeSelf, 30);
            Assert.True(answered); // the player starts with the wallet's gems in

            Leave();
            // Leaving a logged-in run submits its score; the wait is for that success status.
            RunUntil(() => statuses.Last() == "Submitting result successful", 30);
            EngineLoop.Step(Frame);
            Assert.Equal(1, Object.FindObjectOfType<HODLLeaderboard>().CurrentDifficulty); // the run's board
        });

        [Fact]
        public void A_run_left_before_any_login_is_not_submitted_and_the_next_run_starts_at_the_first_level() => Menu((controller, _) =>
        {
            EngineLoop.Run(2); // the change into the menu is over
            controller.StartLegendaryGame();
            RunUntil(() => MasterScene_Manager._CurrentScene == Host.Scenes.FirstLevel, 30);
            controller = Leave();
            Assert.True(controller.Interaction.enabled && controller.PlayButton.interactable); // no submission locks the menu
            controller.PlayButton.onClick.Invoke();
            RunUntil(() => MasterScene_Manager._CurrentScene != Host.Scenes.MainMenu, 30);
            Assert.Equal(Host.Scenes.FirstLevel, MasterScene_Manager._CurrentScene);
        });

        [Fact]
        public void Kills_and_score_pickups_add_to_the_score_and_the_HUD_shows_the_score_the_energy_earned_and_the_runs_time()
        {
            // Score is static and other runs add to it, so it is cleared before this scene starts.
            HODLController.ClearScore();
            HODLDestructionScore drone = null;
            Player ship = null;
            LoadScene("Run", () =>
            {
                new GameObject("Clock").AddComponent<HODLGameTimer>();
                Add<HODLScore>("Score");
                Add<HODLEnergyReward>("Energy");
                Add<HODLTime>("Time");
                drone = Add<HODLDestructionScore>("Drone", null, typeof(GameobjectData));
                drone.ScoreToAdd = 5000;
                var coin = Add<PowerUp_Score>("Coin", null, typeof(SphereCollider));
                (coin.transform.position, coin.GetComponent<SphereCollider>().isTrigger) = (new Vector3(5, 0, 0), true);
                ship = Add<Player>("Ship", null, typeof(GameobjectData), typeof(SphereCollider), typeof(Rigidbody));
                (ship.enabled, ship.GetComponent<Rigidbody>().isKinematic) = (false, true); // only marks the ship as the player's
            });
            string Label(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

            drone.GetComponent<GameobjectData>().DoDamage(1000, null);
            // The ship is moved within 0.5 of the coin's trigger at x = 5, and one fixed step lets
            // physics report the pickup.
            ship.transform.position = new Vector3(4.5f, 0, 0);
            EngineLoop.Step(Time.fixedDeltaTime);
            // 5030 is the drone's 5000 plus 30 from the coin.
            Assert.Equal((5030, "5030", "0.17"), (HODLController.Score, Label("Score"), Label("Energy")));
            // The anti-cheat record is compared as one exact string.
            Assert.Equal("1.2=5030;2.2=35210;3.2=55330;9.7=30;9.9=5000", HODLAntiCheat.ProduceDivine());

            // The label reads minutes and seconds, so 1:01 appears at 61 seconds, and the
            // Time.time range shows the switch came within a tenth of a second.
            RunUntil(() => Label("Time") == "1:01", 65);
            Assert.InRange(Time.time, 61f, 61.1f);
        }

        [Fact]
        public void The_season_leaderboard_pages_through_more_scores_than_rows_switches_difficulty_and_shows_the_season_and_its_rewards() => Menu((controller, _) =>
        {
            var board = Object.FindObjectOfType<HODLLeaderboard>();
            int submitted = 0;
            HODLRestService.OnStatusTextChanged += s => submitted += s == "Submitting result successful" ? 1 : 0;
            // Eleven pilots score on the easy board (the free one stays shown).
            for (int i = 1; i <= 11; i++)
            {
                CreateAccount("pilot" + i);
                HODLController.ClearScore();
                HODLController.CurrentDifficulty = HODLDifficulty.Easy; // as a paid easy run
                HODLController.AddScore(1000 * i);
                controller.SubmitScore();
                // Waiting for the i-th success finishes each submission before the next account
                // and score replace the static ones.
                RunUntil(() => submitted == i, 10);
            }

            (board.EntryCount, board.ShowEasyToggle.isOn) = (20, true); // more highscores than its ten rows
            var (rows, previous, next) = (board.HighScoreEntries, board.PreviousPageButton, board.NextPageButton);
            RunUntil(() => Row(rows[0]) == "1 pilot11 11001 50k 2");
            Assert.Equal((board.Icon_First, board.Icon_HODL), (rows[0].RankIcon.sprite, rows[0].HighScoreIcon.sprite));
            Assert.Equal(("Season 1", "100000", "01", false, true), (board.SeasonName.text, board.RewardAmounts[1].text, board.PageLabel.text, previous.interactable, next.interactable));
            Assert.StartsWith("20d 23h ", board.RemainingDays.text);

            board.NextPage();
            // Twenty entries on ten rows leave page 02 with only the eleventh score. Row joins
            // five texts with spaces, so pilot1's empty GEM reward leaves a trailing space and an
            // empty row is four spaces.
            Assert.Equal(("02", "11 pilot1 1001 0 ", true, false), (board.PageLabel.text, Row(rows[0]), previous.interactable, next.interactable));
            Assert.All(rows.Skip(1), row => Assert.Equal("    ", Row(row)));
            board.PreviousPage();
            Assert.Equal(("01", "2 pilot10 10001 30k 1"), (board.PageLabel.text, Row(rows[1])));

            var refresh = board.RefreshButton.GetComponentInChildren<TextMeshProUGUI>();
            // A refresh relabels the button and disables it until the reload ends.
            board.RefreshButton.onClick.Invoke();
            Assert.Equal(("Is refreshing...", false), (refresh.text, board.RefreshButton.interactable));
            RunUntil(() => refresh.text == "Refresh");

            controller.StartLegendaryGame();
            // A legendary start clears the score and switches the board to difficulty 3 before any
            // engine step.
            Assert.Equal((HODLDifficulty.Legendary, 0, 3), (HODLController.CurrentDifficulty, HODLController.Score, board.CurrentDifficulty));
        });

        [Fact]
        public void In_the_menu_the_host_creates_an_account_links_the_wallet_plays_a_free_run_through_both_levels_with_its_gems_and_finds_the_finalized_score_on_the_leaderboard() => Menu((_, _) =>
        {
            EngineLoop.Run(150);
            Assert.True(Time.time < 120, "the host's flow ends the run with Application.Quit");
            var board = Object.FindObjectOfType<HODLLeaderboard>();
            // The pattern takes any six-digit pilot name, since the host picks it. The row holds
            // score 40001, HODL reward 1 and an empty GEM reward.
            Assert.Matches(@"^1 pilot\d{6} 40001 1 $", Row(board.HighScoreEntries[0])); // 4 drones and the boss; the free board: 1 energy per 30000
            var expected = new[] { "Account created", "Wallet linked", "Login successful", "Submitting result successful" };
            // Intersect keeps the first sequence's order and drops repeats. The assert therefore
            // checks that each status was logged and that their first occurrences come in this
            // order.
            Assert.Equal(expected, Log.Where(l => l.text.StartsWith("[host] status: ")).Select(l => l.text.Substring(15)).Intersect(expected));
            Assert.Contains(Log, l => l.text == "[host] the NFT viewer shows the wallet's gems: #101 Fire Round (I), #102 Fire Princess (FL), #103 Ice Round (VSI), #104 Wind Trillon (VVSI), #105 Ice Princess (SI)");
            // Exactly two such lines are expected, one for each of the run's two levels.
            Assert.Equal(2, Log.Count(l => l.text.StartsWith("[host] the equipment screen lists the wallet's gems; AutoSocket: attack #102 Fire Princess (FL), defense #103 Ice Round (VSI)")));
            Assert.Contains(Log, l => l.text.StartsWith("[host] back in the menu: the run scored 40000"));
            Assert.Equal((0, -1), (GamePlayStatics.Settings.CompletedLevels, GamePlayStatics.Settings.DifficultySettings.Difficulty)); // finalized: a new game starts at the first level
        }, keepFlow: true);
    }
}
