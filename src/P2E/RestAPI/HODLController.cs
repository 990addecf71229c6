/*
 * Drives the play-to-earn front end: it plays the intro, logs in by saved username and password or
 * by wallet, checks the server's maintenance flag and allowed version, loads the account's Energy,
 * starts runs at a chosen difficulty, keeps the run score and submits it. Each step is a coroutine
 * that calls HODLRestService and then starts one of the EventSequence fields to move the UI on.
 * Score, difficulty, credentials and login state are static, so they survive scene reloads and are
 * shared with the score labels that listen to OnScoreChanged.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HODLController : MonoBehaviour
{
    // Start is called before the first frame update
    public bool ApplyOnStart = true;
    private void Start()
    {
        if (ApplyOnStart)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Score needed per unit of Energy; EnergyEarned divides by it, so a score of 45000 yields 1.5
    /// Energy.
    /// </summary>
    public const int ScorePerEnergy = 30000;
    /// <summary>
    /// Energy spent to start an Easy run; StartEasySequence will not start below this balance and
    /// opens the top-up page instead.
    /// </summary>
    public const int EnergyCost_Easy = 5;

    /// <summary>
    /// Set by each game starter and sent with the submitted score cast to int, so reordering the
    /// enum changes what is submitted.
    /// </summary>
    public static HODLDifficulty CurrentDifficulty;

    /// <summary>
    /// Raised with the new value on every assignment of Score, including the reset to 0 in
    /// ClearScore.
    /// </summary>
    public static event System.Action<int> OnScoreChanged;

    private static int score;
    public static int Score
    {
        get
        {
            return score;
        }
        // Only ClearScore and AddScore assign it, so every change goes through the event.
        private set
        {
            score = value;
            OnScoreChanged?.Invoke(score);
        }
    }

    /// <summary>
    /// Running totals for this process: each confirmed submission adds its value here and
    /// increments SessionsPlayed.
    /// </summary>
    public static int SubmittedScore { get; private set; }
    public static int SessionsPlayed { get; private set; }

    public static float EnergyEarned
    {
        get
        {
            // Float division keeps the fraction; integer division would turn 15000 / 30000 into 0
            // instead of 0.5.
            return HODLController.Score / (float)ScorePerEnergy;
        }
    }

    /// <summary>
    /// Filled by SetUsername and SetPassword or from PlayerPrefs in AutoLogin, sent by
    /// LoginSequenceUserPwSequence, and written back to PlayerPrefs after a successful login.
    /// </summary>
    public static string username;
    public static string password;

    /// <summary>
    /// Set true only at the end of a login coroutine, after Energy has loaded; Disconnect clears
    /// it, and Initialize and PrepareGame branch on it.
    /// </summary>
    public static bool UserLoggedIn { get; private set; }

    public EventSequence IntroSequence;
    public EventSequence SkipIntroSequence;
    public EventSequence StartLoginSequence;
    public EventSequence LoginSuccessfulSequence;
    public EventSequence LoginUserPWSuccessfulSequence;
    public EventSequence RetrieveWalletDataSuccessfulSequence;
    public EventSequence RetrieveWalletDataFailedSequence;
    public EventSequence StartFreeGameSequence;
    public EventSequence StartEasyGameSequence;
    public EventSequence StartLegendaryGameSequence;
    public EventSequence GameOverSequence;

    public EventSequence ScoreSubmittedSequence;
    public EventSequence MaintenanceSequence;
    public EventSequence InvalidVersionSequence;
    public EventSequence DisconnectSequence;

    [Header("P2E Objects")]
    public GraphicRaycaster Interaction;
    public Button PlayButton;

    public bool NoAutoSignIn;
    /// <summary>
    /// Static so it survives scene reloads: the first Initialize plays the full intro, and later
    /// ones take the skip path when SkipIntroSequence is assigned.
    /// </summary>
    private static bool introPlayed;

    /// <summary>
    /// Called from Start when ApplyOnStart is set; otherwise some other caller must run it, or no
    /// intro sequence starts.
    /// </summary>
    public void Initialize()
    {
        if (SkipIntroSequence && introPlayed)
        {
            // Back from a run: a run that no account played is finalized without submission.
            IXRATORFinalizeGame.Finalize = UserLoggedIn ? IXRATORFinalizeGame.FinalizeMode.Default : IXRATORFinalizeGame.FinalizeMode.SkipSubmission;
            SkipIntroSequence._Startsequence();
        }
        else if (IntroSequence)
        {
            IntroSequence._Startsequence();
            introPlayed = true;
        }

    }

    public void SetUsername(string user)
    {
        username = user;
    }

    /// <summary>
    /// Posts the new name, and on success calls Disconnect, which clears the saved credentials and
    /// the login flag, so the player must sign in again.
    /// </summary>
    public void ChangetUsername(string newUserName)
    {
        StartCoroutine(HODLRestService.Instance._ChangeUsernameRestAPIPOST(newUserName, (bool success, string message, HODLRestService.RequestResponse response) =>
        {
            if (success)
            {
                Disconnect();
            }
        }));        
    }

    public void SetPassword(string pw)
    {
        password = pw;
    }

    /// <summary>
    /// Shows the login sequence, then logs in with credentials only if both keys were saved by an
    /// earlier successful login; otherwise it waits for manual input.
    /// </summary>
    public void AutoLogin()
    {
       
        if (StartLoginSequence)
        {
            StartLoginSequence._Startsequence();
        }


        if (PlayerPrefs.HasKey("username") && PlayerPrefs.HasKey("password"))
        {
           
            SetPassword(PlayerPrefs.GetString("password", ""));
            SetUsername(PlayerPrefs.GetString("username", ""));
            SetStatusText("Attempting auto login with previous credentials...");
            LoginUserPW();
        }
    }

    /// <summary>
    /// A logged-in player is logged in again with the static credentials, which repeats the status
    /// checks and reloads Energy; otherwise the login sequence is shown.
    /// </summary>
    public void PrepareGame()
    {
        if (UserLoggedIn)
        {
            LoginUserPW();            
        }
        else if (StartLoginSequence)
        {
            StartLoginSequence._Startsequence();
        }
    }

    /// <summary>
    /// Saved credentials are deleted first so AutoLogin will not reuse them; then the login flag
    /// and the REST service session are dropped.
    /// </summary>
    public void Disconnect()
    {
        PlayerPrefs.DeleteKey("username");
        PlayerPrefs.DeleteKey("password");
        UserLoggedIn = false;
        HODLRestService.Instance.Disconnect();
        if (DisconnectSequence)
        {
            DisconnectSequence._Startsequence();
        }
        SetStatusText("");
    }

    public void LoginWallet()
    {

    }
    /// <summary>
    /// Wallet login: connects the wallet if needed, posts its address and retries on a null result;
    /// unlike the username path, it saves nothing to PlayerPrefs.
    /// </summary>
    public IEnumerator LoginWalletSequence()
    {
        if (HODLRestService.Instance == null)
            yield break;

        if (PlayButton)
            PlayButton.interactable = false;

        Runtime result = null;
        int attempts = 0;
        
        if(!HODLWalletConnectService.Instance.IsConnected)
            HODLWalletConnectService.Instance.WalletConnect();

        string wallet = HODLWalletConnectService.Instance.GetWallet();
        while (result == null)
        {
            yield return HODLRestService.Instance._LoginRestAPIPOST(wallet, (Runtime x) =>
            {
                result = x;
            });

            // A null result is a failure: each one waits 2 s, and the third failure ends the
            // coroutine (attempts 1, 2, then 3 > 2), so at most three requests are sent.
            if(result == null)
            {
                attempts++;
                yield return new WaitForSeconds(2);
				if (attempts > 2)
				{
					//ERROR
					if (Interaction)
						Interaction.enabled = true;

					yield break;
				}
            }
        }

        //check status
        if (result.GlobalVars.IsMaintenance)
        {
            MaintenanceSequence._Startsequence();
            if (Interaction)
                Interaction.enabled = true;
            yield break;
        }

        if(!string.IsNullOrEmpty(result.GlobalVars.AllowedVersion) && !result.GlobalVars.AllowedVersion.Equals(HODLRestService.Instance.Version))
		{
            InvalidVersionSequence._Startsequence();
            if (Interaction)
                Interaction.enabled = true;
            yield break;
        }



        yield return new WaitForSeconds(0.1f);

        // RetrieveEnergySequence retries without limit, so the login is only marked successful
        // once the server has answered the Energy request.
        yield return RetrieveEnergySequence();

        yield return new WaitForSeconds(0.1f);

        if (PlayButton)
            PlayButton.interactable = true;
        if(Interaction)
            Interaction.enabled = true;


        UserLoggedIn = true;
        if (LoginSuccessfulSequence)
        {
            LoginSuccessfulSequence._Startsequence();
        }
    }

    // The account's Energy, read until the server answers; the asset cache keeps it.
    IEnumerator RetrieveEnergySequence()
    {
        HODLRestAPI.RetrieveAsset.Root data = null;
        // Retries every 2 s until the callback delivers a non-null result; the error string is not
        // examined.
        while (data == null)
        {
            yield return HODLRestService.Instance._RetrieveAssetRestAPI("Energy", (HODLRestAPI.RetrieveAsset.Root x, string error) =>
            {
                data = x;
            });

            if (data == null)
			{
                yield return new WaitForSeconds(2);
            }
        }
    }

    public void LoginUserPW()
    {
        StartCoroutine(LoginSequenceUserPwSequence());
    }
    /// <summary>
    /// A single attempt: a null result re-enables input and stops without retrying.
    /// LoginUserPWSuccessfulSequence starts before the maintenance and version checks, so it plays
    /// even when the login then stops.
    /// </summary>
    public IEnumerator LoginSequenceUserPwSequence()
    {
        if (Interaction)
            Interaction.enabled = false;
        if (HODLRestService.Instance == null)
            yield break;
     
        Runtime result = null;
        yield return HODLRestService.Instance._LoginRestUserPWAPIPOST(username, password, (Runtime x, HODLRestService.RequestResponse response) =>
        {
            result = x;
        });
       

        if (result == null)
        {
            //ERROR
            if (Interaction)
                Interaction.enabled = true;
            yield break;
        }

        if(LoginUserPWSuccessfulSequence)
		{
            LoginUserPWSuccessfulSequence._Startsequence();
		}

        //check status
        if (result.GlobalVars.IsMaintenance)
        {
            MaintenanceSequence._Startsequence();
			if (Interaction)
				Interaction.enabled = true;
			yield break;
        }

        if (!string.IsNullOrEmpty(result.GlobalVars.AllowedVersion) && !result.GlobalVars.AllowedVersion.Equals(HODLRestService.Instance.Version))
        {
            InvalidVersionSequence._Startsequence();
            if (Interaction)
                Interaction.enabled = true;
            yield break;
        }


        yield return new WaitForSeconds(0.1f);
        yield return RetrieveEnergySequence();
        if (PlayButton)
            PlayButton.interactable = true;
        if (Interaction)
            Interaction.enabled = true;

        if (LoginSuccessfulSequence)
        {
            LoginSuccessfulSequence._Startsequence();
        }

        UserLoggedIn = true;

        // Credentials reach PlayerPrefs only after every check has passed and Energy has loaded,
        // and AutoLogin reads them from there later.
        PlayerPrefs.SetString("username", username);
        PlayerPrefs.SetString("password", password);

    }

    public void RetrieveWalletData(string assetType)
    {
        StartCoroutine(RetrieveWalletDataSequence(assetType));
    }
    /// <summary>
    /// Waits 1 s before the request, then starts the failed sequence when the response is null or
    /// unsuccessful, and the successful sequence otherwise.
    /// </summary>
    public IEnumerator RetrieveWalletDataSequence(string assetType)
    {
        if (HODLRestService.Instance == null)
            yield break;

        HODLRestService.RequestResponse data = null;
        yield return new WaitForSeconds(1f);
        yield return HODLRestService.Instance._RetrieveWalletDataRestAPI(assetType, (x, y, z) =>
        {
            data = z;
        });
        yield return new WaitForSeconds(0.1f);
        if (data == null || data.success == false)
        {
            
            yield return new WaitForSeconds(0.1f);
            //error
            if (RetrieveWalletDataFailedSequence)
            {
                RetrieveWalletDataFailedSequence._Startsequence();
            }
        }
        else
        {
            //success
            if (RetrieveWalletDataSuccessfulSequence)
            {
                RetrieveWalletDataSuccessfulSequence._Startsequence();
            }
        }
    }

    /// <summary>
    /// Easy and Legendary go to their own starters; any other value, Free included, starts the free
    /// sequence but keeps the passed difficulty for submission.
    /// </summary>
    public void StartGame(HODLDifficulty difficulty)
    {
        if (difficulty == HODLDifficulty.Easy) { StartEasyGame(); return; }
        if (difficulty == HODLDifficulty.Legendary) { StartLegendaryGame(); return; }
        ClearScore();
        StartFreeGameSequence._Startsequence();
        CurrentDifficulty = difficulty;
    }

    public void StartFreeGame()
    {
        ClearScore();
        StartFreeGameSequence._Startsequence();
        CurrentDifficulty = HODLDifficulty.Free;
    }


    public void StartEasyGame()
    {
        ClearScore();
        StartCoroutine(this.StartEasySequence());
    }
    /// <summary>
    /// Compares the cached Energy with the cost first, e.g. 3 &lt; 5 opens the top-up page and no
    /// run starts. Otherwise it locks input, consumes Energy with unlimited retries about one
    /// second apart, counts down 3, 2, 1 in the status text and then starts the run.
    /// </summary>
    public IEnumerator StartEasySequence()
    {
		if (HODLAssetDatabase.AssetDatabase["Energy"] < EnergyCost_Easy)
		{
            this.OpenEnergyTopup();
            yield break;
		}


        if(HODLRestService.Instance == null)
            yield break;

        Interaction.enabled = false;
        PlayButton.interactable = false;
        Interaction.enabled = false;
        HODLRestService.StatusText = "Start Easy Game...";
        yield return new WaitForSeconds(1);

        bool result = false;
        while (result == false)
        {
            HODLRestService.StatusText = "Consuming Energy...";
            yield return HODLRestService.Instance._UseAssetRestAPI("Energy", EnergyCost_Easy, () =>
            {
                result = true;
            });

            yield return new WaitForSeconds(0.5f);
            if(result == false)
			{
                HODLRestService.StatusText = "Failed to consume Energy... attemt again...";
                yield return new WaitForSeconds(0.5f);
            }
        }

        HODLRestService.StatusText = "Energy consumed! Prepare for playing!";
        yield return new WaitForSeconds(1);
        HODLRestService.StatusText = "3";
        yield return new WaitForSeconds(1);
        HODLRestService.StatusText = "2";
        yield return new WaitForSeconds(1);
        HODLRestService.StatusText = "1";
        yield return new WaitForSeconds(1);

        StartEasyGameSequence._Startsequence();
        CurrentDifficulty = HODLDifficulty.Easy;

        Interaction.enabled = true;
    }

    public void StartLegendaryGame()
    {
        ClearScore();
        StartLegendaryGameSequence._Startsequence();
        CurrentDifficulty = HODLDifficulty.Legendary;
    }

    /// <summary>
    /// Resets the score, which notifies listeners, together with the anti-cheat state, so each run
    /// starts from zero.
    /// </summary>
    public static void ClearScore()
    {
        HODLController.Score = 0;
        HODLAntiCheat.ClearDivine();
    }

    public static void AddScore(int score)
    {
        // Apart from the reset in ClearScore, Score changes only here, so each gain reaches both
        // the listeners and the anti-cheat record, which also gets the gain multiplied by 7 and by
        // 11.
        HODLController.Score += score;

        HODLAntiCheat.AddDivine(1, 2, score);
        HODLAntiCheat.AddDivine(2, 2, score * 7);
        HODLAntiCheat.AddDivine(3, 2, score * 11);
    }

    public void SubmitScore()
    {
        StartCoroutine(this.SubmitScoreCoroutine());
    }

    
    /// <summary>
    /// Keeps input locked and retries about every 0.2 s with no limit until the server confirms;
    /// only then does it start ScoreSubmittedSequence and update the session totals.
    /// </summary>
    public IEnumerator SubmitScoreCoroutine()
    {
        if(HODLRestService.Instance == null)
            yield break;

        int scoreToSubmit = HODLController.Score + 1;

        HODLAntiCheat.AddDivine(1, 3, scoreToSubmit);
        HODLAntiCheat.AddDivine(2, 3, HODLController.EnergyEarned);
        HODLAntiCheat.AddDivine(3, 3, HODLController.ScorePerEnergy);

        if (PlayButton)
            PlayButton.interactable = false;
        if (Interaction)
            Interaction.enabled = false;

        HODLRestService.StatusText = "Submitting result...";
        yield return new WaitForSeconds(0.1f);

        bool result = false;
        while (result == false)
        {
            yield return HODLRestService.Instance._SubmitScoreCoroutine(scoreToSubmit, (int)CurrentDifficulty, (bool x) =>
            {
                result = x;
            });

            yield return new WaitForSeconds(0.1f);

            if(result == false)
			{
                HODLRestService.StatusText = "Failed to submit result... attemt again...";
                yield return new WaitForSeconds(0.1f);
            }
		}

		HODLRestService.StatusText = "Submitting result successful";
		yield return new WaitForSeconds(0.1f);


		ScoreSubmittedSequence._Startsequence();
        SubmittedScore += scoreToSubmit;
        SessionsPlayed++;

        if (PlayButton)
            PlayButton.interactable = true;
        if (Interaction)
            Interaction.enabled = true;
    }

	/// <summary>
	/// Opens the top-up page as a path under Application.absoluteURL, the address of the page
	/// hosting a web build.
	/// </summary>
	public void OpenEnergyTopup()
	{
        string path = "/play-to-earn?p2e-usermenu";
        Application.OpenURL(Application.absoluteURL + path);
    }

    /// <summary>
    /// Sets the shared status text that HODLStatusText labels listen for.
    /// </summary>
    public void SetStatusText(string message)
    {
        HODLRestService.StatusText = message;
    }

	public void CloseGame()
	{
        Application.Quit();
	}
}
