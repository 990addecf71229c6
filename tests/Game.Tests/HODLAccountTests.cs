/*
 * Drives the host's HODL login and account wizard against a fresh server process, and each test
 * kills that process in its finally block. Menu loads the menu, finds the controller and the
 * account pipeline, and waits for the login screen before the test acts. State carries from step
 * to step: HODLController's static username, password and login flag, the stored PlayerPrefs keys,
 * and the service's static events. Each step therefore relies on the ones before it having
 * finished.
 */
using System.Diagnostics;
using System.Net.Http;
using Host;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HODLAccountTests : EngineTest
    {
        // The host's HODL menu against a fresh servers' stand-in; the test plays the player's part, so the host's flow goes.
        static Process Menu(out HODLController controller, out HODLAccountPipeline pipeline)
        {
            var server = LoadHODLMenu(out _);
            (controller, pipeline) = (Object.FindObjectOfType<HODLController>(), Object.FindObjectOfType<HODLAccountPipeline>());
            // C# lambdas cannot capture an out parameter, so the wait below reads this local copy
            // instead.
            var wizard = pipeline;
            RunUntil(() => wizard.AccountCreationScreen.gameObject.activeInHierarchy); // the intro: no stored login, the login screen
            return server;
        }

        /// <summary>
        /// Transform.Find returns null for an unknown child name, so a renamed field under the
        /// account creation screen makes this throw.
        /// </summary>
        static void Type(HODLAccountPipeline pipeline, string field, string text) => pipeline.AccountCreationScreen.transform.Find(field).GetComponent<TMP_InputField>().text = text;

        /// <summary>
        /// GameObject.Find sees only active objects, so a label must be showing when it is read.
        /// </summary>
        static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

        [Fact]
        public void The_controller_refuses_a_wrong_password_logs_in_and_auto_logs_in_stops_at_maintenance_or_an_old_version_and_logs_out()
        {
            var server = Menu(out var controller, out var pipeline);
            try
            {
                var vars = HODLRestService.Instance.runtime.GlobalVars;
                Assert.Equal("1.0.1-F1", Text("Version"));
                bool created = false, failed = false;
                // The account is made through the service's coroutine, not through the wizard. The
                // callback's first argument is the success flag the wait watches.
                HODLRestService.Instance.StartCoroutine(HODLRestService.Instance._CreateAccountRestAPIPOST("pilot", "hodl2moon", "hodl2moon", "pilot@example.com", (ok, _, _) => created = ok));
                RunUntil(() => created, 30);

                // The handler stays subscribed for the rest of the test. failed is reset before
                // the offline login so that the last assert sees a new failure.
                HODLRestService.OnLoginFailed += _ => failed = true;
                Type(pipeline, "Username", "pilot");
                controller.SetUsername("pilot");
                controller.SetPassword("wrong2pw");
                controller.LoginUserPW();
                RunUntil(() => failed, 30);
                Assert.Equal("Invalid username or password", Text("Status"));
                Assert.Equal("", pipeline.AccountCreationScreen.transform.Find("Username").GetComponent<TMP_InputField>().text); // disconnected: the wizard's fields cleared
                Assert.False(PlayerPrefs.HasKey("username"));

                controller.SetPassword("hodl2moon");
                controller.LoginUserPW();
                // The stored password key marks a finished successful login, whereas the refused
                // attempt left no username key.
                RunUntil(() => PlayerPrefs.HasKey("password"), 30);
                Assert.True(HODLController.UserLoggedIn);
                Assert.Equal(("pilot", "1", "pilot@example.com", false, "Login successful"), (vars.CurrentUsername, vars.CurrentUserID, vars.EMail, vars.IsMailVerified, Text("Status")));
                Assert.Equal(("pilot", "hodl2moon"), (PlayerPrefs.GetString("username"), PlayerPrefs.GetString("password")));
                Assert.True(pipeline.NoWalletPanel.gameObject.activeSelf); // the login's sequence: the wizard asks for a wallet
                // A credential input keyed to username is filled from the stored preference on the
                // next frame.
                var stored = Add<TMP_InputField>("StoredUsername");
                stored.gameObject.AddComponent<HODLCredentialInput>().key = "username";
                EngineLoop.Step(Frame);
                Assert.Equal("pilot", stored.text);

                // The next start: the stored login is used, but the server is in maintenance, then wants a newer client.
                controller.SetUsername("");
                // With both cleared, the credentials asserted after AutoLogin can only have come
                // from the stored preferences.
                controller.SetPassword("");
                using var http = new HttpClient();
                // EnsureSuccessStatusCode throws on an error status, so a settings change the
                // server rejects fails the test at once.
                void Settings(string query) => http.Send(new HttpRequestMessage(HttpMethod.Post, Scenes.GameServer + "/stand-in/settings?" + query)).EnsureSuccessStatusCode();
                Settings("maintenance=true");
                controller.AutoLogin();
                // The found GameObject converts to bool, which is true once the panel exists and
                // is active.
                RunUntil(() => GameObject.Find("MaintenancePanel"), 30);
                Assert.Equal(("pilot", "hodl2moon"), (HODLController.username, HODLController.password));
                Assert.Null(GameObject.Find("InvalidVersionPanel"));
                // The client shows 1.0.1-F1, so requiring 1.0.2 with maintenance off stops the
                // next login at the version check.
                Settings("maintenance=false&allowedVersion=1.0.2");
                controller.LoginUserPW();
                RunUntil(() => GameObject.Find("InvalidVersionPanel"), 30);

                controller.Disconnect();
                Assert.False(HODLController.UserLoggedIn || PlayerPrefs.HasKey("username") || PlayerPrefs.HasKey("password"));
                Assert.Equal("", vars.CurrentUsername);
                EngineLoop.Step(Frame);
                Assert.True(pipeline.AccountCreationScreen.gameObject.activeInHierarchy); // the disconnect's sequence: the login screen

                // The server gone: the login fails and frees the menu, an asset read fails, a score submission answers no.
                server.Kill();
                server.WaitForExit();
                var service = HODLRestService.Instance;
                bool assetFailed = false, submitted = true;
                (failed, controller.Interaction.enabled) = (false, true);
                HODLRestService.OnRetrieveAssetFailed += (_, _) => assetFailed = true;
                // The three requests start together. The login disables Interaction at once, which
                // the assert checks before any engine step.
                controller.LoginUserPW();
                service.StartCoroutine(service._RetrieveAssetRestAPI("Energy"));
                service.StartCoroutine(service._SubmitScoreCoroutine(1, 0, ok => submitted = ok));
                Assert.False(controller.Interaction.enabled);
                // Interaction comes back only when the failed login answers, so all three failures
                // are awaited in one loop.
                RunUntil(() => controller.Interaction.enabled && assetFailed && !submitted, 30);
                Assert.True(failed);
            }
            finally
            {
                server.Kill();
            }
        }

        [Fact]
        public void The_account_wizard_refuses_weak_passwords_creates_links_a_wallet_renames_starts_a_run_enhances_and_recovers()
        {
            var server = Menu(out var controller, out var pipeline);
            try
            {
                var vars = HODLRestService.Instance.runtime.GlobalVars;
                Type(pipeline, "Username", "pilot");
                Type(pipeline, "EMail", "pilot@example.com");
                // Each tuple holds a password, its confirmation and the expected refusal, and each
                // breaks one rule. moon2 has 5 characters, fewer than 8; hodl 2moon has a space;
                // hodltomoon has no digit; hodl2moon and hodl2mars differ. The status is read with
                // no engine step, so these refusals are synchronous.
                foreach (var (password, confirm, refusal) in new[] { ("moon2", "moon2", "Password must be at least 8 characters long!"),
                    ("hodl 2moon", "hodl 2moon", "Password must not contain spaces!"), ("hodltomoon", "hodltomoon", "Password must contain letters and numbers!"),
                    ("hodl2moon", "hodl2mars", "Passwords do not match!") })
                {
                    Type(pipeline, "Password", password);
                    Type(pipeline, "PasswordConfirm", confirm);
                    pipeline._CreateAccount();
                    Assert.Equal(refusal, Text("Status"));
                }
                // The Password field still holds hodl2moon from the last tuple, so only the
                // confirmation needs correcting.
                Type(pipeline, "PasswordConfirm", "hodl2moon");
                pipeline._CreateAccount();
                RunUntil(() => pipeline.AccountCreationConnectWallet.gameObject.activeSelf, 30);
                Assert.Equal("Please confirm your e-mail address pilot@example.com", pipeline.ConfirmEmailPanel.GetComponentInChildren<TextMeshProUGUI>().text);

                // The address set here is the one asserted afterwards as the account's linked
                // wallet.
                Browser.Wallet.Address = "0xA11CE";
                pipeline._AssignWallet();
                RunUntil(() => pipeline.AccountCreationConfirm.gameObject.activeSelf);
                pipeline._ConfirmAssignedWallet();
                RunUntil(() => PlayerPrefs.HasKey("password"), 30); // linked, then logged in
                Assert.Equal(("pilot", "0xA11CE", true), (vars.CurrentUsername, vars.Wallet, vars.IsWalletValid));

                Type(pipeline, "NewUsername", "x y");
                pipeline._ChangeUsername();
                Assert.Equal("Username must not contain spaces!", Text("Status")); // refused, and the wizard takes the next one
                Type(pipeline, "NewUsername", "ace");
                pipeline._ChangeUsername();
                // An accepted rename logs the user out and keeps the new name in the static
                // username. Every wizard field, inactive ones included, is then empty.
                RunUntil(() => !HODLController.UserLoggedIn, 30);
                Assert.Equal("ace", HODLController.username);
                Assert.All(pipeline.GetComponentsInChildren<TMP_InputField>(true), field => Assert.Equal("", field.text));

                void LoginAndPlay()
                {
                    controller.Disconnect();
                    pipeline._ShowLoginAndPlay();
                    Assert.True(pipeline.AccountCreationScreen.gameObject.activeInHierarchy);
                    controller.LoginUserPW();
                    RunUntil(() => PlayerPrefs.HasKey("password"), 30);
                }
                LoginAndPlay();
                Assert.True(pipeline.ConfirmEmailPanel.gameObject.activeSelf); // the e-mail is not confirmed yet: the wizard asks for it instead of starting
                // The top-up page is this page URL with play-to-earn?p2e-usermenu appended.
                Application.absoluteURL = "https://hodl.example";
                pipeline._ShowLoginAndPlay(); // logged in: an easy run, but without Energy it opens the top-up page
                EngineLoop.Run(1);
                Assert.Equal(new[] { "https://hodl.example/play-to-earn?p2e-usermenu" }, Application.OpenedURLs);
                Type(pipeline, "Password", "hodl3moon");
                Type(pipeline, "PasswordConfirm", "hodl3moon");
                Type(pipeline, "EMail", "ace@example.com");
                pipeline._EnhanceAccount();
                RunUntil(() => vars.EMail == "ace@example.com", 30);
                Assert.Equal("Please confirm your e-mail address ace@example.com", pipeline.ConfirmEmailPanel.GetComponentInChildren<TextMeshProUGUI>().text);
                Assert.Equal(("ace", "hodl3moon"), (HODLController.username, HODLController.password));
                controller.LoginUserPW(); // the enhanced account logs in with its new password
                RunUntil(() => PlayerPrefs.GetString("password") == "hodl3moon", 30);

                pipeline._RecoverPassword();
                RunUntil(() => Text("Status") == "A recovery mail was sent to ace@example.com", 30);

                // The last mail's link (the stand-in prints each mail) and 5 Energy bought on the website; login and play again.
                server.StandardOutput.ReadLine(); // the first address's mail
                // The server prints one line per mail. The first line is skipped, and the second
                // is the verification mail for the changed address.
                string mail = server.StandardOutput.ReadLine();
                Assert.StartsWith("Mail to ace@example.com: verify it at ", mail);
                using var http = new HttpClient();
                // The link runs from the first http to the end of the line. Fetching it confirms
                // the address the wizard asked for.
                http.GetAsync(mail[mail.IndexOf("http")..]).Result.EnsureSuccessStatusCode();
                http.PostAsync(Scenes.GameServer + "/stand-in/assets?username=ace&asset=Energy&qty=5", null).Result.EnsureSuccessStatusCode();
                LoginAndPlay();
                RunUntil(() => Sollevik.MasterScene.MasterScene_Manager._CurrentScene == Scenes.FirstLevel, 30); // the login read the Energy, and the easy run pays it
                // The 5 bought Energy are all spent by the easy run, which leaves 0 in the asset
                // cache.
                Assert.Equal(("ace", HODLDifficulty.Easy, 0f), (vars.CurrentUsername, HODLController.CurrentDifficulty, HODLAssetDatabase.AssetDatabase["Energy"]));
            }
            finally
            {
                // The wallet address is static, so it is reset for later tests.
                Browser.Wallet.Address = null;
                server.Kill();
            }
        }
    }
}
