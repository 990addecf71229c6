// The host's part of the HODL menu scene: the play-to-earn client's parts as the game's menu holds them (Unity would read
// them from the scene file), its endpoint settings pointed at the servers' stand-in, and what the player does there.
using System.Collections;
using System.Linq;
using Essentials.UI.UIElements;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public const string HODLMenu = "HODL_MainMenu";

        /// <summary>The game server's address: the servers' stand-in on this machine (stubs/Servers, its default port).</summary>
        public static string GameServer = "http://127.0.0.1:5080";

        static T Label<T>(GameObject parent, string name, string text = "") where T : Component
        {
            var label = Child(parent, name, typeof(RectTransform), typeof(TextMeshProUGUI));
            label.GetComponent<TextMeshProUGUI>().text = text;
            return label.GetComponent<T>() is T existing ? existing : label.AddComponent<T>();
        }

        static void BuildHODLMenu()
        {
            var service = new GameObject("HODLRestService").AddComponent<HODLRestService>();
            var p2e = "/p2e/";
            service.runtime = new Runtime
            {
                GlobalVars = new GlobalVars
                {
                    P2EGameID = "gem-fighter", P2EServerEndpoint = GameServer, P2EKeyEndpoint = p2e + "key", P2ELoginEndpoint = p2e + "login",
                    P2EChangeUsernameEndpoint = p2e + "change-username", P2ECreateAccountEndpoint = p2e + "create-account",
                    P2ELinkWalletEndpoint = p2e + "link-wallet", P2ERecoverPasswordEndpoint = p2e + "recover-password",
                    P2ERetrieveWalletDataEndpoint = p2e + "wallet-data", P2ERetrieveAssetEndpoint = p2e + "asset",
                    P2EAddAssetEndpoint = p2e + "asset/add", P2EUseAssetEndpoint = p2e + "asset/use",
                    P2ESubmitScoreEndpoint = p2e + "score", P2EHighscoresEndpoint = p2e + "highscores",
                },
            };
            service.gameObject.AddComponent<HODLWalletConnectService>();

            var canvas = new GameObject("HODLCanvas", typeof(RectTransform), typeof(GraphicRaycaster));
            Label<HODLStatusText>(canvas, "Status");
            Label<HODLVersion>(canvas, "Version");
            var controller = canvas.AddComponent<HODLController>();
            controller.Interaction = canvas.GetComponent<GraphicRaycaster>();
            controller.PlayButton = Child(canvas, "PlayButton", typeof(RectTransform)).AddComponent<Button>();

            // The account wizard: its screens under one root, its input fields typed into its properties.
            var pipeline = Child(canvas, "AccountPipeline", typeof(RectTransform)).AddComponent<HODLAccountPipeline>();
            pipeline.Controller = controller;
            pipeline.RootScreen = Fader(pipeline.gameObject, "Root");
            var wizard = pipeline.RootScreen.gameObject;
            pipeline.AccountCreationScreen = Fader(wizard, "AccountCreation");
            foreach (var (name, set) in new (string, UnityAction<string>)[] { ("Username", v => pipeline.InputUsername = v), ("NewUsername", v => pipeline.InputNewUsername = v),
                ("Password", v => pipeline.InputPassword = v), ("PasswordConfirm", v => pipeline.InputPasswordConfirm = v), ("EMail", v => pipeline.InputEMail = v) })
            {
                var field = Child(pipeline.AccountCreationScreen.gameObject, name, typeof(RectTransform)).AddComponent<TMP_InputField>();
                field.onValueChanged.AddListener(set);
                if (name == "Username" || name == "Password") field.gameObject.AddComponent<HODLCredentialInput>().key = name.ToLowerInvariant();
            }
            (pipeline.AccountCreationConfirm, pipeline.AccountCreationFinal, pipeline.AccountCreationIntro, pipeline.AccountCreationConnectWallet) =
                (Fader(wizard, "AccountCreationConfirm"), Fader(wizard, "AccountCreationFinal"), Fader(wizard, "AccountCreationIntro"), Fader(wizard, "AccountCreationConnectWallet"));
            (pipeline.AssignWalletScreen, pipeline.EnhanceAccountScreen) = (Fader(wizard, "AssignWallet"), Fader(wizard, "EnhanceAccount"));
            (pipeline.NoWalletPanel, pipeline.NoEnhancementPanel) = (Fader(pipeline.gameObject, "NoWalletPanel"), Fader(pipeline.gameObject, "NoEnhancementPanel"));
            pipeline.ConfirmEmailPanel = Fader(pipeline.gameObject, "ConfirmEmailPanel");
            Label<TextMeshProUGUI>(pipeline.ConfirmEmailPanel.gameObject, "Text", "Please confirm your e-mail address <EMAIL>");

            // A run: its clock, the HUD's score, energy and time, and three drones that score when destroyed.
            var run = Child(canvas, "Run");
            run.SetActive(false);
            run.AddComponent<HODLGameTimer>();
            Label<HODLScore>(run, "Score");
            Label<HODLEnergyReward>(run, "Energy");
            Label<HODLTime>(run, "Time");
            for (int i = 0; i < 3; i++) Child(run, "Drone" + i, typeof(GameobjectData)).AddComponent<HODLDestructionScore>().ScoreToAdd = 5000;

            var leaderboard = BuildLeaderboard(canvas);

            // The controller's sequences, as the menu's scene wires them.
            var sequences = Child(canvas, "Sequences");
            controller.IntroSequence = Sequence(Child(sequences, "Intro"), controller.AutoLogin);
            controller.StartLoginSequence = Sequence(Child(sequences, "StartLogin"), pipeline.ShowLoginScreen);
            controller.LoginUserPWSuccessfulSequence = Sequence(Child(sequences, "LoginUserPWSuccessful"));
            controller.LoginSuccessfulSequence = Sequence(Child(sequences, "LoginSuccessful"), pipeline.LoginSuccesful, pipeline._AttemptStartGame);
            controller.MaintenanceSequence = Sequence(Child(sequences, "Maintenance"), Fader(canvas, "MaintenancePanel").Show);
            controller.InvalidVersionSequence = Sequence(Child(sequences, "InvalidVersion"), Fader(canvas, "InvalidVersionPanel").Show);
            controller.DisconnectSequence = Sequence(Child(sequences, "Disconnect"), pipeline.ShowLoginScreen);
            controller.RetrieveWalletDataSuccessfulSequence = Sequence(Child(sequences, "RetrieveWalletDataSuccessful"));
            controller.RetrieveWalletDataFailedSequence = Sequence(Child(sequences, "RetrieveWalletDataFailed"));
            foreach (var (name, difficulty) in new[] { ("StartFreeGame", 0), ("StartEasyGame", 1), ("StartLegendaryGame", 3) })
            {
                var start = Sequence(Child(sequences, name), () => run.SetActive(true), () => leaderboard.CurrentDifficulty = difficulty);
                if (difficulty == 0) controller.StartFreeGameSequence = start;
                else if (difficulty == 1) controller.StartEasyGameSequence = start;
                else controller.StartLegendaryGameSequence = start;
            }
            controller.GameOverSequence = Sequence(Child(sequences, "GameOver"), () => run.SetActive(false), controller.SubmitScore);
            controller.ScoreSubmittedSequence = Sequence(Child(sequences, "ScoreSubmitted"), () => leaderboard.SetDifficulty(leaderboard.CurrentDifficulty));

            var flow = new GameObject("HostHODLFlow").AddComponent<HostHODLFlow>();
            (flow.Pipeline, flow.Controller, flow.Leaderboard) = (pipeline, controller, leaderboard);
        }

        // The season's leaderboard: a difficulty toggle each, ten rows, the page buttons and the season's footer.
        static HODLLeaderboard BuildLeaderboard(GameObject canvas)
        {
            var board = Child(canvas, "Leaderboard", typeof(RectTransform)).AddComponent<HODLLeaderboard>();
            var root = board.gameObject;
            (board.ShowFreeToggle, board.ShowEasyToggle, board.ShowMediumToggle, board.ShowLegendaryToggle) = (Child(root, "Free").AddComponent<Toggle>(),
                Child(root, "Easy").AddComponent<Toggle>(), Child(root, "Medium").AddComponent<Toggle>(), Child(root, "Legendary").AddComponent<Toggle>());
            board.PageLabel = Label<TextMeshProUGUI>(root, "Page", "01");
            Button PageButton(string name) { var button = Child(root, name, typeof(RectTransform)).AddComponent<Button>(); Label<TextMeshProUGUI>(button.gameObject, "Text", name); return button; }
            (board.PreviousPageButton, board.NextPageButton, board.RefreshButton) = (PageButton("Previous"), PageButton("Next"), PageButton("Refresh"));
            (board.SeasonName, board.RemainingDays) = (Label<TextMeshProUGUI>(root, "Season"), Label<TextMeshProUGUI>(root, "Remaining"));
            for (int i = 0; i < 4; i++) board.RewardAmounts.Add(Label<TextMeshProUGUI>(root, "Reward" + i));
            (board.Icon_First, board.Icon_Second, board.Icon_Third, board.Icon_Rest, board.Icon_Energy, board.Icon_HODL) =
                (new Sprite { name = "First" }, new Sprite { name = "Second" }, new Sprite { name = "Third" }, new Sprite { name = "Rest" }, new Sprite { name = "Energy" }, new Sprite { name = "HODL" });
            var rows = Child(root, "Rows", typeof(RectTransform));
            for (int i = 0; i < 10; i++)
            {
                var entry = Child(rows, "Row" + i, typeof(RectTransform)).AddComponent<HODLLeaderboardEntry>();
                (entry.Username, entry.HighScore, entry.Rank) = (Label<TextMeshProUGUI>(entry.gameObject, "Username"), Label<TextMeshProUGUI>(entry.gameObject, "HighScore"), Label<TextMeshProUGUI>(entry.gameObject, "Rank"));
                (entry.Reward_HODL, entry.Reward_GEM, entry.Reward_HANDS) = (Label<TextMeshProUGUI>(entry.gameObject, "HODL"), Label<TextMeshProUGUI>(entry.gameObject, "GEM"), Label<TextMeshProUGUI>(entry.gameObject, "HANDS"));
                (entry.HighScoreIcon, entry.RankIcon) = (Child(entry.gameObject, "ScoreIcon").AddComponent<Image>(), Child(entry.gameObject, "RankIcon").AddComponent<Image>());
            }
            return board;
        }
    }

    /// <summary>What the player does in the HODL menu: creates an account through the wizard (first with a password that
    /// it refuses), logs in, plays a free run, submits its score and looks at the leaderboard; the host prints each status.</summary>
    public class HostHODLFlow : MonoBehaviour
    {
        public HODLAccountPipeline Pipeline;
        public HODLController Controller;
        public HODLLeaderboard Leaderboard;

        void Awake()
        {
            // A new player on this machine: no stored login.
            PlayerPrefs.DeleteKey("username");
            PlayerPrefs.DeleteKey("password");
            HODLRestService.OnStatusTextChanged += Print;
        }

        void OnDestroy() => HODLRestService.OnStatusTextChanged -= Print;

        static void Print(string status)
        {
            if (!string.IsNullOrEmpty(status)) Debug.Log($"[host] status: {status}");
        }

        void Type(string field, string text) => Pipeline.AccountCreationScreen.transform.Find(field).GetComponent<TMP_InputField>().text = text;

        IEnumerator Start()
        {
            yield return new WaitUntil(() => Pipeline.AccountCreationScreen.gameObject.activeInHierarchy);
            string user = "pilot" + System.DateTime.Now.ToString("HHmmss");
            Debug.Log($"[host] the account wizard: creating {user}, first with the password \"moon\"");
            Type("Username", user);
            Type("EMail", user + "@example.com");
            Type("Password", "moon");
            Type("PasswordConfirm", "moon");
            Pipeline._CreateAccount();
            Debug.Log("[host] again with the password \"hodl2moon\"");
            Type("Password", "hodl2moon");
            Type("PasswordConfirm", "hodl2moon");
            Pipeline._CreateAccount();
            yield return new WaitUntil(() => Pipeline.AccountCreationConnectWallet.gameObject.activeSelf);
            Debug.Log("[host] closing the wizard, which logs the new account in");
            Pipeline._CloseScreens();
            yield return new WaitUntil(() => HODLController.UserLoggedIn);

            Debug.Log("[host] pressing Play (a free run)");
            Controller.StartFreeGame();
            yield return new WaitForSeconds(1f);
            foreach (var drone in FindObjectsOfType<HODLDestructionScore>())
            {
                drone.GetComponent<GameobjectData>().DoDamage(1000, null);
                yield return new WaitForSeconds(1f);
            }
            string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
            Debug.Log($"[host] the run is over: score {Text("Score")}, energy {Text("Energy")}, time {Text("Time")}");
            Controller.GameOverSequence._Startsequence();
            yield return new WaitUntil(() => Leaderboard.HighScoreEntries.Any(row => row.Username.text == user));
            Debug.Log($"[host] the leaderboard ({Leaderboard.SeasonName.text}, {Leaderboard.RemainingDays.text}):");
            foreach (var row in Leaderboard.HighScoreEntries.Where(row => row.Username.text != ""))
                Debug.Log($"[host]   {row.Rank.text}. {row.Username.text} {row.HighScore.text} (energy {row.Reward_HODL.text})");
            Application.Quit();
        }
    }
}
