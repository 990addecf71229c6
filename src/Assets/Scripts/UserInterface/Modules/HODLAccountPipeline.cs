/*
 * Drives the account screens: creating an account, changing the username, enhancing an account,
 * linking a wallet, recovering a password, and starting the game after login. Input fields write
 * into the Input* properties. The underscore-prefixed handlers start HODLRestService request
 * coroutines whose callbacks show the next screen or log in through the controller. isProcessing
 * stops a second create, rename or enhance request from starting while one is pending. The static
 * startGameAfterLogin flag carries the wish to play across the login flow until _AttemptStartGame
 * consumes it.
 */
using Essentials.UI.UIElements;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class HODLAccountPipeline : MonoBehaviour
{
    private const string AccountCreatedKey = "HasAccountCreated";

    public HODLController Controller;
    public AlphaFade RootScreen;

    [Header("Guided Login")]
    public AlphaFade AccountCreationScreen;
    public AlphaFade AccountCreationConfirm;
    public AlphaFade AccountCreationFinal;
    public AlphaFade AccountCreationIntro;
    public AlphaFade AccountCreationConnectWallet;

    [Header("Assign Wallet")]
    public AlphaFade AssignWalletScreen;
    public AlphaFade EnhanceAccountScreen;
    public AlphaFade NoWalletPanel;
    public AlphaFade NoEnhancementPanel;
    public AlphaFade ConfirmEmailPanel;

    /// <summary>
    /// Filled in Awake with every AlphaFade under this object, including inactive ones. This
    /// includes RootScreen and the panels, so hideallscreens affects all of them.
    /// </summary>
    List<AlphaFade> screens = new List<AlphaFade>();

    private bool isProcessing = false;

    public string InputUsername { get; set; }
    public string InputNewUsername { get; set; }
    public string InputPassword { get; set; }
    public string InputPasswordConfirm { get; set; }
    public string InputEMail { get; set; }

    private void Awake()
    {
        screens.AddRange(GetComponentsInChildren<AlphaFade>(true));
        // This static event is unsubscribed in OnDestroy, so a destroyed pipeline is no longer
        // called on disconnect.
        HODLRestService.OnDisconnected += HODLRestService_OnDisconnected;
    }

    private void OnDestroy()
    {
        HODLRestService.OnDisconnected -= HODLRestService_OnDisconnected;
    }

    /// <summary>
    /// On disconnect, the don't-show-again choices are cleared and every input field under this
    /// object, active or not, is emptied.
    /// </summary>
    private void HODLRestService_OnDisconnected(Runtime obj)
    {
        DontShowAgain_AlphaFade.ClearDontShowOptions();
        var inputfields = GetComponentsInChildren<TMP_InputField>(true);
        foreach (var field in inputfields)
        {
            field.text = "";
        }
    }

    public void _CreateAccount()
    {
        // Fields are checked in order, and only the first missing one is reported. These checks
        // run before the isProcessing gate, so a missing-field message still appears while a
        // request is pending.
        if (string.IsNullOrEmpty(InputUsername))
        {
            HODLRestService.StatusText = "Username missing";
            return;
        }
        if (string.IsNullOrEmpty(InputPassword))
        {
            HODLRestService.StatusText = "Password missing";
            return;
        }
        if (string.IsNullOrEmpty(InputPasswordConfirm))
        {
            HODLRestService.StatusText = "Password confirmation missing";
            return;
        }
        if (string.IsNullOrEmpty(InputEMail))
        {
            HODLRestService.StatusText = "EMail missing";
            return;
        }

        if (isProcessing)
        {
            return;
        }

        isProcessing = true;

        StartCoroutine(HODLRestService.Instance._CreateAccountRestAPIPOST(InputUsername, InputPassword, InputPasswordConfirm, InputEMail, (success, message, response) =>
        {
            if (success)
            {
                AccountCreationConnectWallet.Show();
                Controller.SetUsername(InputUsername);
                Controller.SetPassword(InputPassword);
                // Setting accountCreated makes _CloseScreens log in with the stored credentials.
                accountCreated = true;

                ConfirmEmailPanel.Show();
                // The "<EMAIL>" placeholder in the panel is replaced with the e-mail address held
                // by the REST runtime, not with InputEMail.
                ConfirmEmailPanel.ReplaceText("<EMAIL>", HODLRestService.Instance.runtime.GlobalVars.EMail);
            }
            // isProcessing is cleared on failure as well as success, so the user can retry.
            isProcessing = false;
        }));
    }

    public void _ChangeUsername()
    {
        if (isProcessing)
        {
            return;
        }

        isProcessing = true;

        StartCoroutine(HODLRestService.Instance._ChangeUsernameRestAPIPOST(InputNewUsername, (success, message, response) =>
        {
            if (success)
            {
                Controller.SetUsername(InputNewUsername);
                InputUsername = InputNewUsername;
                // After a successful rename, the controller disconnects, which also triggers the
                // field clearing in HODLRestService_OnDisconnected.
                Controller.Disconnect();
            }
            isProcessing = false;
        }));
    }

    public void _EnhanceAccount()
    {
        if (isProcessing)
        {
            return;
        }

        isProcessing = true;

        var wallet = HODLWalletConnectService.Instance.GetWallet();
        // The logged-in username from the controller is used, not InputUsername. The wallet is
        // read once, at the moment of the call.
        var username = HODLController.username;
        StartCoroutine(HODLRestService.Instance._EnhanceAccountRestAPIPOST(username, InputPassword, InputPasswordConfirm, InputEMail, wallet, (success, message, response) =>
        {
            if (success)
            {
                Controller.SetUsername(username);
                Controller.SetPassword(InputPassword);

                hideallscreens();
                ConfirmEmailPanel.Show();
                ConfirmEmailPanel.ReplaceText("<EMAIL>", HODLRestService.Instance.runtime.GlobalVars.EMail);
            }
            isProcessing = false;
        }));
    }
    private Coroutine assignWallet;
    public void _AssignWallet()
    {
        if (assignWallet != null)
            StopCoroutine(assignWallet); // the account requests in flight go on
        assignWallet = StartCoroutine(AssignWalletSequence());
    }
    /// <summary>
    /// Starts a wallet connection, then polls every 2 seconds and shows the confirm screen only
    /// once the connection succeeds. If it never succeeds, this keeps polling until _AssignWallet
    /// replaces it or the object is destroyed.
    /// </summary>
    public IEnumerator AssignWalletSequence()
    {
        HODLWalletConnectService.Instance.WalletConnect_NoEvent();
        while (!HODLWalletConnectService.Instance.ConnectionWasSuccesful)
        {
            yield return new WaitForSeconds(2);
        }
        AccountCreationConfirm.Show();
    }
    public void _RecoverPassword()
    {
        // Sends the entered e-mail and the current wallet. Only the status text is set here. The
        // request's outcome does not change any screen.
        HODLRestService.StatusText = "Starting password recovery...";
        bool result = false;
        string resultmessage = "";
        var wallet = HODLWalletConnectService.Instance.GetWallet();
        StartCoroutine(HODLRestService.Instance._RecoverPasswordAPIPOST(InputEMail, wallet, (success, message, response) =>
        {
            result = success;
            resultmessage = message;
        }));
    }

    public void _ConfirmAssignedWallet()
    {
        // Does nothing until a wallet connection has succeeded. When a user is logged in, their
        // stored credentials replace the typed ones, and a successful link logs in again.
        if (!HODLWalletConnectService.Instance.ConnectionWasSuccesful) return;

        bool result = false;
        string resultmessage = "";
        if (HODLController.UserLoggedIn)
        {
            InputUsername = HODLController.username;
            InputPassword = HODLController.password;
        }
        StartCoroutine(HODLRestService.Instance._LinkWalletRestAPIPOST(InputUsername, InputPassword, HODLWalletConnectService.Instance.GetWallet(), (success, message, response) =>
        {
            result = success;
            resultmessage = message;

            if (result)
            {
                _FinishAccountCreation();
            }

        }));
    }

    public void _FinishAccountCreation()
    {
        Controller.LoginUserPW();
    }

    public void ShowLoginScreen()
    {
        hideallscreens();
        RootScreen.Show();
        AccountCreationScreen.Show();
        accountCreated = false;
    }

    /// <summary>
    /// The three checks are independent, so several panels can be shown together. Any one of them
    /// clears startGameAfterLogin, so _AttemptStartGame will not start the game.
    /// </summary>
    public void LoginSuccesful()
    {
        hideallscreens();
        RootScreen.Hide();

        if (!HODLRestService.Instance.runtime.GlobalVars.IsWalletValid)
        {
            NoWalletPanel.Show();
            startGameAfterLogin = false;
        }

        // The unverified-mail panel appears only for accounts that have a password.
        if (!HODLRestService.Instance.runtime.GlobalVars.IsMailVerified && !string.IsNullOrEmpty(HODLRestService.Instance.runtime.GlobalVars.CurrentPassword))
        {
            ConfirmEmailPanel.Show();
            ConfirmEmailPanel.ReplaceText("<EMAIL>", HODLRestService.Instance.runtime.GlobalVars.EMail);
            startGameAfterLogin = false;
        }

        if (string.IsNullOrEmpty(HODLRestService.Instance.runtime.GlobalVars.EMail) || string.IsNullOrEmpty(HODLRestService.Instance.runtime.GlobalVars.CurrentPassword))
        {
            NoEnhancementPanel.Show();
            startGameAfterLogin = false;
        }
    }
    public void _ShowAssignWalletScreen()
    {
        // hideallscreens also deactivates RootScreen, so it must be shown again before the target
        // screen.
        hideallscreens();
        NoWalletPanel.Hide();
        RootScreen.Show();
        AssignWalletScreen.Show();
    }

    public void _ShowEnhanceAccountScreen()
    {
        hideallscreens();
        NoEnhancementPanel.Hide();
        RootScreen.Show();
        EnhanceAccountScreen.Show();
    }

    bool accountCreated = false;
    public static bool startGameAfterLogin = false;
    public void _ShowLoginAndPlay()
    {
        if (!HODLController.UserLoggedIn)
        {
            ShowLoginScreen();
            // The flag is set after ShowLoginScreen, so the wish to play survives the login screen
            // opening.
            startGameAfterLogin = true;
        }
        else
        {
            Controller.StartGame(HODLDifficulty.Easy);
        }
    }

    public void _StartGameAfterLogin(bool state)
    {
        startGameAfterLogin = state;
    }

    /// <summary>
    /// Single use: the flag is cleared whether or not the game started.
    /// </summary>
    public void _AttemptStartGame()
    {
        if (startGameAfterLogin)
        {
            Controller.StartGame(HODLDifficulty.Easy);
        }
        startGameAfterLogin = false;
    }

    void hideallscreens()
    {
        for (int i = 0; i < screens.Count; i++)
        {
            screens[i].HideInstant();
            // Besides the instant hide, each screen's GameObject is deactivated. Show is relied on
            // to bring back the ones needed.
            screens[i].gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Holding Space and C while pressing P deletes all PlayerPrefs for this application.
        if (Input.GetKey(KeyCode.Space) && Input.GetKey(KeyCode.C) && Input.GetKeyDown(KeyCode.P))
        {
            PlayerPrefs.DeleteAll();
            HODLRestService.StatusText = "Player prefs cleared!";
        }
    }

    public void _CloseScreens()
    {
        if (accountCreated)
        {
            Controller.LoginUserPW();
        }
        RootScreen.Hide();
    }
}
