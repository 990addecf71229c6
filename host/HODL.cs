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
        /// <summary>The game server's address: the servers' stand-in on this machine (stubs/Servers, its default port).</summary>
        public static string GameServer = "http://127.0.0.1:5080";

        /// <summary>
        /// Asks Child for an object carrying RectTransform and TextMeshProUGUI and sets its text,
        /// so every label, whatever component is returned, shows the given text (empty by default).
        /// </summary>
        static T Label<T>(GameObject parent, string name, string text = "") where T : Component
        {
            var label = Child(parent, name, typeof(RectTransform), typeof(TextMeshProUGUI));
            label.GetComponent<TextMeshProUGUI>().text = text;
            // When the object already holds a T, that one is returned instead of adding a second.
            // Label<TextMeshProUGUI> returns the text itself, while Label<AlphaFade>(story,
            // "Page0", "Chapter 1") adds a new AlphaFade beside a text reading "Chapter 1".
            return label.GetComponent<T>() is T existing ? existing : label.AddComponent<T>();
        }

        /// <summary>The address that the wallet stand-in holds in the host's runs; the servers' stand-in holds its gems
        /// (stubs/Servers/chain/nfts.csv).</summary>
        public const string Wallet = "0xC0FFEE";

        // The master scene's play-to-earn services, which live across the menu and the levels: the REST client and the wallet session.
        static void BuildHODLServices()
        {
            var service = new GameObject("HODLRestService").AddComponent<HODLRestService>();
            // Every endpoint is this prefix plus a suffix, e.g. P2EKeyEndpoint is "/p2e/key". The
            // server address is kept apart in P2EServerEndpoint, so changing GameServer leaves the
            // paths alone.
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
            // The wallet session is added to the same object as the REST client.
            service.gameObject.AddComponent<HODLWalletConnectService>();
        }

        // The game's menu (the scene MainMenu, under the master scene): the play-to-earn client's menu with its Play buttons,
        // which run the level list; back here after a run, the finalizer submits the run's score.
        static void BuildMainMenu()
        {
            var canvas = new GameObject("HODLCanvas", typeof(RectTransform), typeof(GraphicRaycaster));
            Label<HODLStatusText>(canvas, "Status");
            Label<HODLVersion>(canvas, "Version");
            var controller = canvas.AddComponent<HODLController>();
            controller.Interaction = canvas.GetComponent<GraphicRaycaster>();
            // Wires a new button's onClick to the given controller method. Only PlayButton is
            // stored on the controller; the Easy and Legendary buttons are reachable only through
            // their listeners.
            Button Play(string name, UnityAction start)
            {
                var button = Child(canvas, name, typeof(RectTransform)).AddComponent<Button>();
                button.onClick.AddListener(start);
                return button;
            }
            controller.PlayButton = Play("PlayButton", controller.StartFreeGame);
            Play("EasyButton", controller.StartEasyGame);
            Play("LegendaryButton", controller.StartLegendaryGame);

            // The account wizard: its screens under one root, its input fields typed into its properties.
            var pipeline = Child(canvas, "AccountPipeline", typeof(RectTransform)).AddComponent<HODLAccountPipeline>();
            pipeline.Controller = controller;
            // The wizard's screens are made under RootScreen's object, while the two "No…" panels
            // and the e-mail panel hang directly off the pipeline, outside the root.
            pipeline.RootScreen = Fader(pipeline.gameObject, "Root");
            var wizard = pipeline.RootScreen.gameObject;
            pipeline.AccountCreationScreen = Fader(wizard, "AccountCreation");
            // Each pair joins a field name to a setter. onValueChanged pushes every edit into the
            // pipeline's Input properties, so assigning a field's text (as HostHODLFlow.Type does)
            // fills the pipeline.
            foreach (var (name, set) in new (string, UnityAction<string>)[] { ("Username", v => pipeline.InputUsername = v), ("NewUsername", v => pipeline.InputNewUsername = v),
                ("Password", v => pipeline.InputPassword = v), ("PasswordConfirm", v => pipeline.InputPasswordConfirm = v), ("EMail", v => pipeline.InputEMail = v) })
            {
                // HostHODLFlow.Type looks each field up by this name under AccountCreationScreen,
                // so renaming a field here breaks that lookup.
                var field = Child(pipeline.AccountCreationScreen.gameObject, name, typeof(RectTransform)).AddComponent<TMP_InputField>();
                field.onValueChanged.AddListener(set);
                // Only the Username and Password fields get a HODLCredentialInput. Its key is the
                // lowercased name, "username" or "password", the same strings HostHODLFlow.Awake
                // deletes from PlayerPrefs.
                if (name == "Username" || name == "Password") field.gameObject.AddComponent<HODLCredentialInput>().key = name.ToLowerInvariant();
            }
            (pipeline.AccountCreationConfirm, pipeline.AccountCreationFinal, pipeline.AccountCreationIntro, pipeline.AccountCreationConnectWallet) =
                (Fader(wizard, "AccountCreationConfirm"), Fader(wizard, "AccountCreationFinal"), Fader(wizard, "AccountCreationIntro"), Fader(wizard, "AccountCreationConnectWallet"));
            (pipeline.AssignWalletScreen, pipeline.EnhanceAccountScreen) = (Fader(wizard, "AssignWallet"), Fader(wizard, "EnhanceAccount"));
            (pipeline.NoWalletPanel, pipeline.NoEnhancementPanel) = (Fader(pipeline.gameObject, "NoWalletPanel"), Fader(pipeline.gameObject, "NoEnhancementPanel"));
            pipeline.ConfirmEmailPanel = Fader(pipeline.gameObject, "ConfirmEmailPanel");
            Label<TextMeshProUGUI>(pipeline.ConfirmEmailPanel.gameObject, "Text", "Please confirm your e-mail address <EMAIL>");

            // The leaderboard is built before the sequences because the start and ScoreSubmitted
            // sequences capture it.
            var leaderboard = BuildLeaderboard(canvas);
            BuildNFTViewer(canvas);
            BuildStoryAndTutorial(canvas);

            // A run: the level list from its first level; the finalizer at its end submits the score (or skips the submission).
            var teleporter = Child(canvas, "Teleporter").AddComponent<HODLTeleporter>();
            var finalizer = Child(canvas, "Finalizer").AddComponent<IXRATORFinalizeGame>();
            // The default finalizer's one step calls the controller's SubmitScore.
            finalizer.DefaultFinalizer = Sequence(finalizer.gameObject, controller.SubmitScore);
            // Sequence with no actions gives one timed event with an empty UnityEvent, so the skip
            // path runs without doing anything.
            finalizer.SkipSumbission = Sequence(Child(finalizer.gameObject, "Skip"));

            // The controller's sequences, as the menu's scene wires them.
            var sequences = Child(canvas, "Sequences");
            // The lambda is shared by the SkipIntro and LoginSuccessful sequences, so the wallet's
            // gems are requested under the same name in both.
            UnityAction walletGems = () => controller.RetrieveWalletData("Gem Fighter");
            controller.IntroSequence = Sequence(Child(sequences, "Intro"), controller.AutoLogin);
            // UnityEvent listeners run in the order they were added, so FinalizeGame runs before
            // the wallet data is requested.
            controller.SkipIntroSequence = Sequence(Child(sequences, "SkipIntro"), finalizer.FinalizeGame, walletGems); // back from a run
            controller.StartLoginSequence = Sequence(Child(sequences, "StartLogin"), pipeline.ShowLoginScreen);
            controller.LoginUserPWSuccessfulSequence = Sequence(Child(sequences, "LoginUserPWSuccessful"));
            // In order, the pipeline is told the login succeeded, then tries to start the game,
            // then the wallet's gems are fetched.
            controller.LoginSuccessfulSequence = Sequence(Child(sequences, "LoginSuccessful"), pipeline.LoginSuccesful, pipeline._AttemptStartGame, walletGems);
            // The panel is created now and only its Show is bound, so it stays whatever Fader
            // makes it until the sequence runs.
            controller.MaintenanceSequence = Sequence(Child(sequences, "Maintenance"), Fader(canvas, "MaintenancePanel").Show);
            controller.InvalidVersionSequence = Sequence(Child(sequences, "InvalidVersion"), Fader(canvas, "InvalidVersionPanel").Show);
            controller.DisconnectSequence = Sequence(Child(sequences, "Disconnect"), pipeline.ShowLoginScreen);
            controller.RetrieveWalletDataSuccessfulSequence = Sequence(Child(sequences, "RetrieveWalletDataSuccessful"));
            controller.RetrieveWalletDataFailedSequence = Sequence(Child(sequences, "RetrieveWalletDataFailed"));
            // A foreach deconstruction gives each pass fresh variables, so each lambda keeps its
            // own difficulty. For ("StartEasyGame", 1), the sequence sets CurrentDifficulty to 1,
            // creates a new save and changes the scene, in that order. Any value other than 0 or 1
            // lands in StartLegendaryGameSequence, here 3.
            foreach (var (name, difficulty) in new[] { ("StartFreeGame", 0), ("StartEasyGame", 1), ("StartLegendaryGame", 3) })
            {
                var start = Sequence(Child(sequences, name), () => leaderboard.CurrentDifficulty = difficulty, () => SaveSystem.getSingleton._CreateNewSave(), teleporter.ChangeScene);
                if (difficulty == 0) controller.StartFreeGameSequence = start;
                else if (difficulty == 1) controller.StartEasyGameSequence = start;
                else controller.StartLegendaryGameSequence = start;
            }
            // After a submission, the board switches to the run's difficulty, read from the
            // controller's static CurrentDifficulty as an int.
            controller.ScoreSubmittedSequence = Sequence(Child(sequences, "ScoreSubmitted"), () => leaderboard.SetDifficulty((int)HODLController.CurrentDifficulty)); // the run's board

            // The scripted player flow is added only when menuStart is set. The menu above is
            // built either way.
            if (!menuStart) return; // the player's part here is the host's only in a start in this scene
            var flow = new GameObject("HostHODLFlow").AddComponent<HostHODLFlow>();
            (flow.Pipeline, flow.Controller, flow.Leaderboard) = (pipeline, controller, leaderboard);
        }

        // The NFT viewer: the wallet's gems on pages of eight slots, the clicked one shown on its stand.
        static void BuildNFTViewer(GameObject canvas)
        {
            var root = Child(canvas, "NFTViewer", typeof(RectTransform)).AddComponent<InventoryRoot>();
            root.ItemDragSlot = Child(root.gameObject, "DragSlot", typeof(RectTransform)).transform;
            var inventory = Child(root.gameObject, "Gems", typeof(RectTransform)).AddComponent<Inventory>();
            inventory.SlotCollection = inventory.transform;
            // SlotCollection is the inventory's own transform, so these eight children are its
            // slots.
            for (int i = 0; i < 8; i++) Child(inventory.gameObject, "Slot" + i, typeof(RectTransform)).AddComponent<InventorySlot>();
            var pages = root.gameObject.AddComponent<InventoryMultiPage>();
            (pages.BaseInventory, pages.PageNumberText) = (inventory, Label<TextMeshProUGUI>(root.gameObject, "Page"));
            // The copy is made after the eight slots exist, so every additional page template
            // carries them too. It is parented under a root from EngineLoop.CreatePrefabRoot.
            pages.AdditionalInventoryTemplate = Object.Instantiate(inventory, EngineLoop.CreatePrefabRoot("ViewerPrefabs").transform);
            var viewer = root.gameObject.AddComponent<HODLNFTViewer>();
            (viewer.GemstoneInventory, viewer.MultiPageInventory) = (inventory, pages);
            (viewer.ViewerSlot, viewer.ViewerPoint) = (Child(root.gameObject, "Shown", typeof(RectTransform)).AddComponent<InventorySlot>(), Child(root.gameObject, "Stand").AddComponent<ItemSlot>());
            (viewer.Highlighting, viewer.NoGemLayer) = (Child(root.gameObject, "Highlight", typeof(RectTransform)).AddComponent<AlphaFade>(), Fader(root.gameObject, "NoGems"));
        }

        // The story's pages with their dots and buttons, and the tutorial's pages.
        static void BuildStoryAndTutorial(GameObject canvas)
        {
            var story = Child(canvas, "Story", typeof(RectTransform)).AddComponent<HODLStory>();
            // Pages and dots are added in pairs, so index i of Pages and of SelectionToggles
            // refers to the same chapter.
            for (int i = 0; i < 3; i++)
            {
                story.Pages.Add(Label<AlphaFade>(story.gameObject, "Page" + i, $"Chapter {i + 1}"));
                story.SelectionToggles.Add(Child(story.gameObject, "Dot" + i, typeof(RectTransform)).AddComponent<Toggle>());
            }
            (story.PreviousButton, story.NextButton) = (Child(story.gameObject, "Previous", typeof(RectTransform)).AddComponent<Button>(), Child(story.gameObject, "Next", typeof(RectTransform)).AddComponent<Button>());
            story.PreviousButton.onClick.AddListener(story.PreviousPage);
            story.NextButton.onClick.AddListener(story.NextPage);
            var tutorial = Child(canvas, "Tutorial", typeof(RectTransform)).AddComponent<HODLTutorial>();
            (tutorial.PageNumberLabel, tutorial.PageTitle, tutorial.PageText) = (Label<TextMeshProUGUI>(tutorial.gameObject, "Number"), Label<TextMeshProUGUI>(tutorial.gameObject, "Title"), Label<TextMeshProUGUI>(tutorial.gameObject, "Text"));
            (tutorial.PageImage, tutorial.PageRawImage) = (Child(tutorial.gameObject, "Image", typeof(RectTransform)).AddComponent<Image>(), Child(tutorial.gameObject, "Video", typeof(RectTransform)).AddComponent<RawImage>());
            // One page sets a RawImage texture and the other a Sprite, matching the tutorial's
            // separate PageRawImage and PageImage targets.
            tutorial.Pages.Add(new HODLTutorial.Page { Title = "Fly", Text = "WASD or the left stick", RawImage = new Texture2D(2, 2) });
            tutorial.Pages.Add(new HODLTutorial.Page { Title = "Fight", Text = "Space fires, Shift raises the shield", Image = new Sprite() });
            Child(tutorial.gameObject, "Next", typeof(RectTransform)).AddComponent<Button>().onClick.AddListener(tutorial.NextPage);
        }

        // The season's leaderboard: a difficulty toggle each, ten rows, the page buttons and the season's footer.
        static HODLLeaderboard BuildLeaderboard(GameObject canvas)
        {
            var board = Child(canvas, "Leaderboard", typeof(RectTransform)).AddComponent<HODLLeaderboard>();
            var root = board.gameObject;
            (board.ShowFreeToggle, board.ShowEasyToggle, board.ShowMediumToggle, board.ShowLegendaryToggle) = (Child(root, "Free").AddComponent<Toggle>(),
                Child(root, "Easy").AddComponent<Toggle>(), Child(root, "Medium").AddComponent<Toggle>(), Child(root, "Legendary").AddComponent<Toggle>());
            // The page label starts at "01".
            board.PageLabel = Label<TextMeshProUGUI>(root, "Page", "01");
            // Each page button gets a child text labelled with its own name.
            Button PageButton(string name) { var button = Child(root, name, typeof(RectTransform)).AddComponent<Button>(); Label<TextMeshProUGUI>(button.gameObject, "Text", name); return button; }
            (board.PreviousPageButton, board.NextPageButton, board.RefreshButton) = (PageButton("Previous"), PageButton("Next"), PageButton("Refresh"));
            (board.SeasonName, board.RemainingDays) = (Label<TextMeshProUGUI>(root, "Season"), Label<TextMeshProUGUI>(root, "Remaining"));
            // Four reward labels, appended to RewardAmounts in order Reward0 to Reward3.
            for (int i = 0; i < 4; i++) board.RewardAmounts.Add(Label<TextMeshProUGUI>(root, "Reward" + i));
            (board.Icon_First, board.Icon_Second, board.Icon_Third, board.Icon_Rest, board.Icon_Energy, board.Icon_HODL) =
                (new Sprite { name = "First" }, new Sprite { name = "Second" }, new Sprite { name = "Third" }, new Sprite { name = "Rest" }, new Sprite { name = "Energy" }, new Sprite { name = "HODL" });
            var rows = Child(root, "Rows", typeof(RectTransform));
            // Ten row entries, each with its own username, score, rank, reward texts and two
            // icons.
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

    /// <summary>What the player does in the game's menu: creates an account through the wizard (first with a password that it
    /// refuses), links the wallet, which logs the account in, looks at the wallet's gems in the NFT viewer and presses Play (a
    /// free run of the level list); back from the run, finds its submitted score on the leaderboard. The host prints each status.</summary>
    public class HostHODLFlow : MonoBehaviour
    {
        /// <summary>
        /// The three references are assigned by BuildMainMenu right after the component is added.
        /// </summary>
        public HODLAccountPipeline Pipeline;
        public HODLController Controller;
        public HODLLeaderboard Leaderboard;

        void Awake()
        {
            // Without a login, the stored "username" and "password" entries are removed so nothing
            // from an earlier run is reused.
            if (!HODLController.UserLoggedIn) // a new player on this machine: no stored login
            {
                PlayerPrefs.DeleteKey("username");
                PlayerPrefs.DeleteKey("password");
            }
            // The handler is static, but the flow is created again when the menu is rebuilt after
            // a run. Without the matching removal in OnDestroy, each status would be printed once
            // per subscription.
            HODLRestService.OnStatusTextChanged += Print;
        }

        void OnDestroy() => HODLRestService.OnStatusTextChanged -= Print;

        static void Print(string status)
        {
            // Empty or null statuses are not printed.
            if (!string.IsNullOrEmpty(status)) Debug.Log($"[host] status: {status}");
        }

        /// <summary>
        /// Finds the input field by name under the account creation screen. Setting its text fires
        /// the onValueChanged listener from BuildMainMenu, which writes the matching pipeline
        /// property.
        /// </summary>
        void Type(string field, string text) => Pipeline.AccountCreationScreen.transform.Find(field).GetComponent<TMP_InputField>().text = text;

        IEnumerator Start()
        {
            // Already logged in means the menu was reached again after a run, so only the return
            // path runs.
            if (HODLController.UserLoggedIn) { yield return BackFromTheRun(); yield break; }
            // Typing waits until the wizard's account creation screen is active in the hierarchy.
            yield return new WaitUntil(() => Pipeline.AccountCreationScreen.gameObject.activeInHierarchy);
            // The hour-minute-second suffix gives each run a new name; at 14:23:05 it is
            // "pilot142305".
            string user = "pilot" + System.DateTime.Now.ToString("HHmmss");
            Debug.Log($"[host] the account wizard: creating {user}, first with the password \"moon\"");
            Type("Username", user);
            Type("EMail", user + "@example.com");
            Type("Password", "moon");
            Type("PasswordConfirm", "moon");
            // Both creation attempts run in the same frame with no wait between them; only the
            // field values differ.
            Pipeline._CreateAccount();
            Debug.Log("[host] again with the password \"hodl2moon\"");
            Type("Password", "hodl2moon");
            Type("PasswordConfirm", "hodl2moon");
            Pipeline._CreateAccount();
            // The wizard's connect-wallet screen becoming active marks that an account was
            // created.
            yield return new WaitUntil(() => Pipeline.AccountCreationConnectWallet.gameObject.activeSelf);
            Debug.Log($"[host] connecting the wallet {Scenes.Wallet} and linking it, which logs the new account in");
            // The address is set before _AssignWallet is called, so the assignment sees it.
            Browser.Wallet.Address = Scenes.Wallet;
            Pipeline._AssignWallet();
            // Confirmation waits for the AccountCreationConfirm screen before calling
            // _ConfirmAssignedWallet.
            yield return new WaitUntil(() => Pipeline.AccountCreationConfirm.gameObject.activeSelf);
            Pipeline._ConfirmAssignedWallet();
            yield return new WaitUntil(() => HODLController.UserLoggedIn);

            var viewer = FindObjectOfType<HODLNFTViewer>();
            // Polls slot 0 each frame until its item validates; the gem list below is read once
            // that holds.
            yield return new WaitUntil(() => viewer.GemstoneInventory.GetSlot(0).ITEM.Validate);
            // Only HODLGemstone items are listed, each as its NFT id, name and clarity.
            var gems = viewer.GemstoneInventory.Items.OfType<HODLGemstone>().Select(gem => $"#{gem.NFTID} {gem.itemName} ({gem.Clarity})");
            Debug.Log($"[host] the NFT viewer shows the wallet's gems: {string.Join(", ", gems)}");
            Debug.Log("[host] pressing Play (a free run)");
            // Invoking onClick runs the listener added in Play, the controller's StartFreeGame.
            Controller.PlayButton.onClick.Invoke();
        }

        // Back in the menu after the list's last level: the finalizer submits the run's score, and the leaderboard shows it.
        IEnumerator BackFromTheRun()
        {
            // GameObject.Find searches active objects by name, so these texts must be on active
            // objects named Score, Energy and Time.
            string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
            Debug.Log($"[host] back in the menu: the run scored {Text("Score")} (energy {Text("Energy")}, the last level took {Text("Time")})");
            // Waits until some leaderboard row shows the logged-in user's name, i.e. the submitted
            // score has arrived.
            yield return new WaitUntil(() => Leaderboard.HighScoreEntries.Any(row => row.Username.text == HODLController.username));
            Debug.Log($"[host] the leaderboard ({Leaderboard.SeasonName.text}, {Leaderboard.RemainingDays.text}):");
            // Rows with an empty username are skipped, so fewer than ten entries print only the
            // filled rows.
            foreach (var row in Leaderboard.HighScoreEntries.Where(row => row.Username.text != ""))
                Debug.Log($"[host]   {row.Rank.text}. {row.Username.text} {row.HighScore.text} (energy {row.Reward_HODL.text})");
            // The player's part ends here: the application quits after the board is printed.
            Application.Quit();
        }
    }
}
