/*
 * Runs a game client's exchanges with a play-to-earn server from Unity coroutines: login, account
 * creation and changes, wallet linking, password recovery, asset reads and updates, score
 * submission and leaderboards. Most calls first fetch a fresh initialisation vector through
 * RetrieveKey and store it on runtime.GlobalVars. They then send the JSON payload in the "k"
 * request header as the output of HODLCryptoLibrary.EncryptMessage, with that vector appended.
 * Account calls go through CreateRequest, which fills a RequestResponse that the caller reads
 * afterwards; asset, score and leaderboard calls build their own UnityWebRequest. Results leave
 * through per-call callbacks and static events, and user-facing messages go out through the
 * StatusText setter. Endpoints, credentials, wallet and vector all live on the shared
 * runtime.GlobalVars, so a successful login must come before the calls that resend the current
 * username, password and wallet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Linq;

public partial class HODLRestService : MonoBehaviour
{
    private static readonly HttpClient client = new HttpClient();
    public WalletConnectMode WalletConnectType = WalletConnectMode.None;
    /// <summary>
    /// Version is sent with login and with every score submission, so the server receives the
    /// client version each time.
    /// </summary>
    public string Version = "1.0.1";
    public string MinorVersion = "F1";

    /// <summary>
    /// When set, and only inside the Unity editor, asset and leaderboard reads load bundled JSON
    /// from Resources instead of contacting the server; player builds ignore it.
    /// </summary>
    public bool UseDemodataInEditor = false;
    [SerializeField] public Runtime runtime;
    /// <summary>
    /// Holds the outcome of one CreateRequest call: the success flag, the raw body, a message (the
    /// server's status or error text) and the body parsed into nested dictionaries. assetType is
    /// filled only by _RetrieveWalletDataRestAPI and is what GetAssetList looks up.
    /// </summary>
    public class RequestResponse
    {
        public bool success;
        public string response;
        public string message;
        public string assetType;
        public Dictionary<string, object> responseDictionary;

        /// <summary>
        /// Walks responseDictionary along details, asset, the entry named by assetType, then that
        /// entry's details. A missing key throws KeyNotFoundException, and a level that is not a
        /// dictionary becomes null and throws on the next index. Both cases are caught, so any
        /// break in the path, or a null responseDictionary, yields an empty dictionary instead of
        /// an error.
        /// </summary>
        public Dictionary<string, object> GetAssetList()
        {
            try
            {
                var response = ((responseDictionary["details"] as Dictionary<string, object>)["asset"] as Dictionary<string, object>)[assetType] as Dictionary<string, object>;
                var details = response["details"] as Dictionary<string, object>; // Access "details"
                if (details == null)
                {
                    return new Dictionary<string, object>();
                }
                return details;
            }
            catch (Exception)
            {

                return new Dictionary<string, object>();
            }
        }
    }
    /// <summary>
    /// The events are static, so listeners can subscribe without holding an instance. Each asset
    /// event passes the parsed answer, or null when the answer could not be parsed, together with
    /// the asset name.
    /// </summary>
    public static event Action<Runtime> OnLoginSuccessful;
    public static event Action<Runtime> OnDisconnected;
    public static event Action<Runtime> OnLoginFailed;
    public static event Action<RequestResponse> OnRetrieveWalletData;

    public static event Action<HODLRestAPI.RetrieveAsset.Root, string> OnRetrieveAssetSuccessful;
    public static event Action<HODLRestAPI.RetrieveAsset.Root, string> OnRetrieveAssetFailed;

    public static event Action<HODLRestAPI.RetrieveAsset.Root, string> OnAddAssetSuccessful;
    public static event Action<HODLRestAPI.RetrieveAsset.Root, string> OnAddAssetFailed;

    public static event Action<HODLRestAPI.RetrieveAsset.Root, string> OnUseAssetSuccessful;
    public static event Action<HODLRestAPI.RetrieveAsset.Root, string> OnUseAssetFailed;

    /// <summary>
    /// The int is the difficulty exactly as the caller passed it, before the plus-one that is
    /// applied to the request header.
    /// </summary>
    public static event Action<int, HODLRestAPI.LeaderBoard.Root> OnRetrieveLeaderboardSuccess;
    public static event Action<string> OnRetrieveLeaderboardFailed;

    public static event Action<string> OnStatusTextChanged;
    /// <summary>
    /// Write-only: the value is not stored, only forwarded to OnStatusTextChanged, so a UI that
    /// subscribes late misses earlier messages.
    /// </summary>
    public static string StatusText
    {
        set
        {
            OnStatusTextChanged?.Invoke(value);
        }
    }
    public static string ErrorText { get; set; }

    /// <summary>
    /// Set in Awake; if several instances wake, the last one to run Awake is the one kept.
    /// </summary>
    public static HODLRestService Instance { get; private set; }


    private void Awake()
    {
        Instance = this;
        _ = HODLAssetDatabase.AssetDatabase; // its static constructor subscribes to the asset answers from the first call on
    }

    /// <summary>
    /// Makes no request: it only posts a status message and calls Disconnect, and the callback is
    /// never invoked.
    /// </summary>
    public IEnumerator _LoginRestAPIPOST(string wallet, Action<Runtime> callback = null)
    {
        StatusText = "Login/Account creation with WalletConnect is not supported anymore!";
        Disconnect();

        yield break;
    }
    
    /// <summary>
    /// Sends username, password, game ID and Version through CreateRequest, with a two-second pause
    /// before and after the call. On failure it waits two more seconds, raises OnLoginFailed, then
    /// clears the session through Disconnect. On success it copies the server's user data onto
    /// runtime.GlobalVars and keeps the password the caller typed, because later calls resend it.
    /// It also hands the wallet to HODLWalletConnectService without raising that service's event.
    /// </summary>
    public IEnumerator _LoginRestUserPWAPIPOST(string username, string password, Action<Runtime, RequestResponse> callback = null)
    {
        StatusText = "Login with Username and Password";
        LoginUserPwData userData = new LoginUserPwData
        {
            username = username,
            password = password,
            game = runtime.GlobalVars.P2EGameID,
            version = Version
        };
        string jsonUserData = JsonConvert.SerializeObject(userData);
        string p2eServerEndpoint = runtime.GlobalVars.P2EServerEndpoint;
        string p2ELoginEndpoint = runtime.GlobalVars.P2ELoginEndpoint;

        string url = p2eServerEndpoint + p2ELoginEndpoint;
        RequestResponse responseObj = new RequestResponse();

        // These pauses add about four seconds to every account call, whatever the server's speed.
        yield return new WaitForSeconds(2f);
        yield return CreateRequest(jsonUserData, url, responseObj);
        yield return new WaitForSeconds(2f);

        bool afterMessage = false;
        if (!responseObj.success)
        {
            yield return new WaitForSeconds(2f);
            afterMessage = true;
            OnLoginFailed?.Invoke(runtime);
        }
        else
        {
            ResponseData data = JsonUtility.FromJson<ResponseData>(responseObj.response);
            runtime.GlobalVars.CurrentPassword = password;
            runtime.GlobalVars.CurrentUsername = data.username;
            runtime.GlobalVars.CurrentUserID = data.userid;
            runtime.GlobalVars.IsMaintenance = data.maintenance;
            runtime.GlobalVars.AllowedVersion = data.allowedVersion;
            runtime.GlobalVars.Wallet = data.wallet;
            // A wallet counts as valid whenever the server returned any non-empty address; its
            // format is not checked.
            runtime.GlobalVars.IsWalletValid = !String.IsNullOrEmpty(data.wallet);
            runtime.GlobalVars.EMail = data.details.user.email;
            runtime.GlobalVars.IsMailVerified = false;
            // The comparison is an exact, case-sensitive string match, so "True" leaves the flag
            // false.
            if (data.user.mailVerified == "true")
            {
                runtime.GlobalVars.IsMailVerified = true;
            }
            HODLWalletConnectService.Instance.AssignAddressNoEvent(data.wallet);
            OnLoginSuccessful?.Invoke(runtime);
            callback?.Invoke(runtime, responseObj);
        }
        if (afterMessage)
        {
            // Disconnect runs after OnLoginFailed, so listeners of the failure event still see the
            // previous session fields.
            Disconnect();
        }
    }

    /// <summary>
    /// Checks the new name with ValidateUsername before any network traffic; on rejection the
    /// callback gets false, the message and a null RequestResponse. The payload carries the stored
    /// credentials and wallet, so a logged-in session is required. RetrieveKey runs here and again
    /// inside CreateRequest, and the vector from the second fetch is the one used.
    /// </summary>
    public IEnumerator _ChangeUsernameRestAPIPOST(string newusername, Action<bool, string, RequestResponse> callback = null)
    {
        bool valid = ValidateUsername(out string message, newusername);
        if (!valid)
        {
            StatusText = message;
            callback?.Invoke(false, message, null);
            yield break;
        }
        Debug.Log("Change Username");
        yield return RetrieveKey();
        Dictionary<string, string> userData = new Dictionary<string, string>
        {
            { "username", runtime.GlobalVars.CurrentUsername },
            { "password", runtime.GlobalVars.CurrentPassword },
            { "new_username", newusername },
            { "wallet", runtime.GlobalVars.Wallet }
        };
        string jsonUserData = JsonConvert.SerializeObject(userData);
        string p2eServerEndpoint = runtime.GlobalVars.P2EServerEndpoint;
        string p2eChangeUsernameEndpoint = runtime.GlobalVars.P2EChangeUsernameEndpoint;

        string url = p2eServerEndpoint + p2eChangeUsernameEndpoint;
        RequestResponse responseObj = new RequestResponse();

        yield return new WaitForSeconds(2f);
        yield return CreateRequest(jsonUserData, url, responseObj);
        yield return new WaitForSeconds(2f);

        callback?.Invoke(responseObj.success, responseObj.message, responseObj);
        // Only the status text changes; CurrentUsername keeps the old name, which is why the user
        // is asked to sign in again.
        if (responseObj.success)
        {
            StatusText = "Please sign in again with your new username";
        }
    }

    /// <summary>
    /// Sends wallet and asset type as a GET through CreateRequest. assetType is stored on the
    /// RequestResponse so that OnRetrieveWalletData listeners can call GetAssetList on it. The
    /// callback runs before the event.
    /// </summary>
    public IEnumerator _RetrieveWalletDataRestAPI(string assetType, Action<bool, string, RequestResponse> callback = null)
    {
        Dictionary<string, string> userData = new Dictionary<string, string>
        {
            { "wallet", runtime.GlobalVars.Wallet },
            { "asset", assetType }

        };
        string jsonUserData = JsonConvert.SerializeObject(userData);
        string p2eServerEndpoint = runtime.GlobalVars.P2EServerEndpoint;
        string p2eRetrieveWalletDataEndpoint = runtime.GlobalVars.P2ERetrieveWalletDataEndpoint;
        string url = p2eServerEndpoint + p2eRetrieveWalletDataEndpoint;
        RequestResponse responseObj = new RequestResponse
        {
            assetType = assetType
        };

        yield return new WaitForSeconds(2f);
        yield return CreateRequest(jsonUserData, url, responseObj, "GET");
        yield return new WaitForSeconds(2f);

        callback?.Invoke(responseObj.success, responseObj.message, responseObj);
        OnRetrieveWalletData?.Invoke(responseObj);
    }

    /// <summary>
    /// In editor demo mode it loads a resource named after the asset and skips the network; for
    /// example, asset "Gems" loads "JSONRetrieveAssetTestDataGems". Otherwise it fetches a key and
    /// sends the credential payload in the "k" header of a GET. The answer counts as ok only when
    /// its status field is exactly "ok".
    /// </summary>
    public IEnumerator _RetrieveAssetRestAPI(string assetToRetrieve, Action<HODLRestAPI.RetrieveAsset.Root, string> callback = null)
    {

        if (Application.isEditor && UseDemodataInEditor)
        {
            string jsonString = LoadJsonFromFile("JSONRetrieveAssetTestData" + assetToRetrieve);
            HODLRestAPI.RetrieveAsset.Root response = JsonUtility.FromJson<HODLRestAPI.RetrieveAsset.Root>(jsonString);

            if (response.status == "ok")
            {
                Debug.Log("Data Strucutre:" + JsonUtility.ToJson(response));

                OnRetrieveAssetSuccessful?.Invoke(response, assetToRetrieve);
                callback?.Invoke(response, assetToRetrieve);
            }
            else
            {

                // As on the live path, a failed demo answer raises the event but does not call the
                // callback.
                OnRetrieveAssetFailed?.Invoke(response, assetToRetrieve);
            }

            yield break;
        }

        yield return RetrieveKey();

        CommunicationData userData = new CommunicationData
        {
            username = runtime.GlobalVars.CurrentUsername,
            password = runtime.GlobalVars.CurrentPassword,
            wallet = runtime.GlobalVars.Wallet,
            asset = assetToRetrieve
        };
        string p2eServerEndpoint = runtime.GlobalVars.P2EServerEndpoint;
        string p2eRetrieveAssetEndpoint = runtime.GlobalVars.P2ERetrieveAssetEndpoint;

        string url = p2eServerEndpoint + p2eRetrieveAssetEndpoint;

        string jsonObject = JsonUtility.ToJson(userData);
        // The vector travels appended after the processed JSON; GetUsername reads the same layout
        // back by taking the last 16 characters as the vector.
        string result = (HODLCryptoLibrary.EncryptMessage(runtime.GlobalVars.InitialisationVector, jsonObject)) + runtime.GlobalVars.InitialisationVector;

        UnityWebRequest request_asset = UnityWebRequest.Get(url);
        request_asset.SetRequestHeader("k", result);

        yield return request_asset.SendWebRequest();
        
        // SendWebRequest has already completed at this point, so the half-second pause only delays
        // handling of the answer.
        yield return new WaitForSeconds(0.5f);

        // The catch also receives exceptions thrown by listeners of the success event, and it then
        // raises the failure event with a null answer, so listeners must accept null.
        try
        {
            Debug.Log(request_asset.downloadHandler.text);
            HODLRestAPI.RetrieveAsset.Root response = JsonUtility.FromJson<HODLRestAPI.RetrieveAsset.Root>(request_asset.downloadHandler.text);
            Debug.Log(response);

            if (response.status == "ok")
            {
                Debug.Log("Data Strucutre:" + JsonUtility.ToJson(response));

                OnRetrieveAssetSuccessful?.Invoke(response, assetToRetrieve);
                callback?.Invoke(response, assetToRetrieve);
            }
            else
            {
                // The raw body becomes the status message, so the user sees whatever text the
                // server sent.
                StatusText = request_asset.downloadHandler.text ?? "";

                OnRetrieveAssetFailed?.Invoke(response, assetToRetrieve);
            }
        }
        catch (Exception e) // no answer, or one that is not the asset's JSON
        {
            Console.Error.WriteLine($"Failed to retrieve asset: {assetToRetrieve}, {e}");

            OnRetrieveAssetFailed?.Invoke(null, assetToRetrieve);
        }
    }


    /// <summary>
    /// Uses the same request shape as the asset read, but sent as POST with the game ID as source
    /// and amount as qty. The body stays empty and all data rides in the "k" header. The callback
    /// gets true only when the status is "ok", and false on any other status or on an exception.
    /// </summary>
    public IEnumerator _AddAssetRestAPI(string assetToAdd, float amount, Action<bool> callback = null)
    {
        yield return RetrieveKey();

        CommunicationData userData = new CommunicationData
        {
            username = runtime.GlobalVars.CurrentUsername,
            password = runtime.GlobalVars.CurrentPassword,
            wallet = runtime.GlobalVars.Wallet,
            asset = assetToAdd,
            source = runtime.GlobalVars.P2EGameID,
            qty = amount
        };

        string p2eServerEndpoint = runtime.GlobalVars.P2EServerEndpoint;
        string p2eAddAssetEndpoint = runtime.GlobalVars.P2EAddAssetEndpoint;

        string url = p2eServerEndpoint + p2eAddAssetEndpoint;
        string jsonObject = JsonUtility.ToJson(userData);
        string result = (HODLCryptoLibrary.EncryptMessage(runtime.GlobalVars.InitialisationVector, jsonObject)) + runtime.GlobalVars.InitialisationVector;

        UnityWebRequest request_asset = UnityWebRequest.Get(url);
        // UnityWebRequest.Get has already attached a download buffer, so switching the method to
        // POST keeps the answer readable through downloadHandler.text.
        request_asset.method = "POST";
        request_asset.SetRequestHeader("k", result);
        
        yield return request_asset.SendWebRequest();
        
        yield return new WaitForSeconds(0.5f);
        
        try
        {
            Debug.Log(request_asset.downloadHandler.text);
            HODLRestAPI.RetrieveAsset.Root response = JsonUtility.FromJson<HODLRestAPI.RetrieveAsset.Root>(request_asset.downloadHandler.text);
            if (response.status == "ok")
            {
                OnAddAssetSuccessful?.Invoke(response, assetToAdd);
                callback?.Invoke(true);
            }
            else
            {
                callback?.Invoke(false);
                StatusText = "Adding asset failed! " + response.status;

                OnAddAssetFailed?.Invoke(response, assetToAdd);
            }
        }
        catch (Exception e) // no answer, or one that is not the asset's JSON
        {
            callback?.Invoke(false);
            Debug.LogError($"Failed to retrieve asset: {assetToAdd}, {e}");

            OnUseAssetFailed?.Invoke(null, assetToAdd);
        }
    }

    /// <summary>
    /// Consumes the given amount of an asset. Unlike _AddAssetRestAPI, the callback takes no
    /// arguments and runs only on success, so callers learn of a failure only through
    /// OnUseAssetFailed.
    /// </summary>
    public IEnumerator _UseAssetRestAPI(string assetToUse, float amount, Action callback = null)
    {
        yield return RetrieveKey();

        CommunicationData userData = new CommunicationData
        {
            username = runtime.GlobalVars.CurrentUsername,
            password = runtime.GlobalVars.CurrentPassword,
            wallet = runtime.GlobalVars.Wallet,
            asset = assetToUse,
            source = runtime.GlobalVars.P2EGameID,
            qty = amount
        };

        string p2eServerEndpoint = runtime.GlobalVars.P2EServerEndpoint;
        string p2eUseAssetEndpoint = runtime.GlobalVars.P2EUseAssetEndpoint;

        string url = p2eServerEndpoint + p2eUseAssetEndpoint;
        string jsonObject = JsonUtility.ToJson(userData);
        string result = (HODLCryptoLibrary.EncryptMessage(runtime.GlobalVars.InitialisationVector, jsonObject)) + runtime.GlobalVars.InitialisationVector;

        UnityWebRequest request_asset = UnityWebRequest.Get(url);
        request_asset.method = "POST";
        request_asset.SetRequestHeader("k", result);

        yield return request_asset.SendWebRequest();

        yield return new WaitForSeconds(0.5f);
        try
        {
            Debug.Log("SubmitScore: " + request_asset.downloadHandler.text);

            HODLRestAPI.RetrieveAsset.Root response = JsonUtility.FromJson<HODLRestAPI.RetrieveAsset.Root>(request_asset.downloadHandler.text);
            if (response.status == "ok")
            {

                OnUseAssetSuccessful?.Invoke(response, assetToUse);
                callback?.Invoke();
            }
            else
            {
                StatusText = "Consuming asset failed! " + response.status;

                OnUseAssetFailed?.Invoke(response, assetToUse);
            }
        }
        catch (Exception e) // no answer, or one that is not the asset's JSON
        {
            Debug.LogError($"Failed to retrieve asset: {assetToUse}, {e}");

            OnUseAssetFailed?.Invoke(null, assetToUse);
        }
    }

    /// <summary>
    /// Sends the score with game ID, credentials, Version and the HODLAntiCheat.ProduceDivine value
    /// as checksum. Difficulty goes out one higher than passed, so 0 is sent as 1.
    /// </summary>
    public IEnumerator _SubmitScoreCoroutine(int score, int difficulty, Action<bool> callback = null)
    {
        Debug.Log("SubmitScore");

        yield return RetrieveKey();

        CommunicationData userData = new CommunicationData();
        userData.score = score;
        userData.game = runtime.GlobalVars.P2EGameID;
        userData.username = runtime.GlobalVars.CurrentUsername;
        userData.password = runtime.GlobalVars.CurrentPassword;
        userData.wallet = runtime.GlobalVars.Wallet;
        userData.difficulty = difficulty + 1;
        userData.checksum = HODLAntiCheat.ProduceDivine();
        userData.version = Version;
        string p2eServerEndpoint = runtime.GlobalVars.P2EServerEndpoint;
        string p2ESubmitScoreEndpoint = runtime.GlobalVars.P2ESubmitScoreEndpoint;
        string url = p2eServerEndpoint + p2ESubmitScoreEndpoint;

        string jsonObject = JsonUtility.ToJson(userData);
        string result = (HODLCryptoLibrary.EncryptMessage(runtime.GlobalVars.InitialisationVector, jsonObject)) + runtime.GlobalVars.InitialisationVector;

        // A form POST with an empty form gives an empty body; the whole payload travels in the
        // header.
        var request = UnityWebRequest.PostWwwForm(url, "");
        request.SetRequestHeader("k", result);

        Debug.Log("SubmitScore send message");
        yield return request.SendWebRequest();
        Debug.Log("SubmitScore... wait for answer ");

        Debug.Log("SubmitScore response:" + request.downloadHandler.text);
        yield return new WaitForSeconds(0.5f);
        
        if (request.downloadHandler == null)
        {
            Debug.Log("Downloadhandler is null");
        }
        if (request.downloadHandler.text == null)
        {
            Debug.Log("Downloadhandler.text is null");
        }
        // Stays null when the body cannot be parsed, and the check below treats that like a
        // rejected submission.
        HODLRestAPI.SubmitScore.Root response = null;
        try
        {
            response = JsonUtility.FromJson<HODLRestAPI.SubmitScore.Root>(request.downloadHandler.text);
        }
        catch (Exception) // no answer, or one that is not JSON
        {
        }
        Debug.Log("SubmitScore processing response:");

        // Success depends on the parsed success flag, not on the HTTP result. An error status, an
        // unreadable body or success false all give the callback false.
        if (response != null && response.success)
        {
            Debug.Log("Success submitting score");
            
            callback?.Invoke(true);
        }
        else
        {
            Debug.LogError("Fail:" + request.downloadHandler.text);
            callback?.Invoke(false);
        }
    }

    /// <summary>
    /// Leaderboard reads need no key and no encryption: game ID, difficulty plus one and the entry
    /// count go as plain headers on a GET. On success it overwrites season.remainingDays with a
    /// value computed on this device, then raises OnRetrieveLeaderboardSuccess.
    /// </summary>
    public IEnumerator _FetchLeaderboardAPICoroutine(int difficulty, int entryCount = 10)
    {
        if (Application.isEditor && UseDemodataInEditor)
        {
            string jsonString = LoadJsonFromFile("JSONLeaderBoardTestData");
            HODLRestAPI.LeaderBoard.Root response = JsonUtility.FromJson<HODLRestAPI.LeaderBoard.Root>(jsonString);
            if (response.success)
            {
                if (response != null)
                {
                    string season1Start = response.season.start;
                    string season1End = response.season.end;
                    int daysUntilSeason1Ends = CalculateRemainingDays(season1Start, season1End);
                    response.season.remainingDays = daysUntilSeason1Ends;

                    OnRetrieveLeaderboardSuccess?.Invoke(difficulty, response);
                }
            }
            else
            {
                Debug.LogError("Failed to retrieve highscore. Status: " + response.status);

                OnRetrieveLeaderboardFailed?.Invoke("Failed to retrieve highscore. Status: " + response.status);
            }

            yield break;
        }
        string p2eServerEndpoint = runtime.GlobalVars.P2EServerEndpoint;
        string p2eHighscoresEndpoint = runtime.GlobalVars.P2EHighscoresEndpoint;
        string url = p2eServerEndpoint + p2eHighscoresEndpoint;

        UnityWebRequest request = UnityWebRequest.Get(url);
        request.SetRequestHeader("Content-Type", "application/json");
        request.SetRequestHeader("game", runtime.GlobalVars.P2EGameID);
        // With difficulty 2 the header carries "3", while the event below receives 2.
        request.SetRequestHeader("difficulty", (difficulty + 1).ToString());
        request.SetRequestHeader("useramount", entryCount.ToString());

        Debug.Log("Retrieve Leaderboard: " + url);
        Debug.Log("Send request: ");
        yield return request.SendWebRequest();

        Debug.Log("Leaderboard... wait for answer ");
        Debug.Log("Leaderboard: " + request.downloadHandler.text);
        Debug.Log("Wait to retrieve Leaderboard...");
        // Only HttpRequestException is caught here. An ArgumentException from
        // CalculateRemainingDays on an unparsable season date leaves the coroutine without raising
        // either leaderboard event.
        try
        {
            if (request.result == UnityWebRequest.Result.Success)
            {
                HODLRestAPI.LeaderBoard.Root response = JsonUtility.FromJson<HODLRestAPI.LeaderBoard.Root>(request.downloadHandler.text);
                if (response.success)
                {
                    if (response != null)
                    {
                        // Access season information
                        string season1Start = response.season.start;
                        string season1End = response.season.end;

                        // Calculate how many days until Season 1 ends
                        int daysUntilSeason1Ends = CalculateRemainingDays(season1Start, season1End);
                        response.season.remainingDays = daysUntilSeason1Ends;


                        Debug.Log("LeaderboardInfo:" + request.downloadHandler.text);

                        OnRetrieveLeaderboardSuccess?.Invoke(difficulty, response);

                    }
                }
                else
                {
                    Debug.LogError("Failed to retrieve highscore. Status: " + response.status);

                    OnRetrieveLeaderboardFailed?.Invoke("Failed to retrieve highscore. Status: " + response.status);
                }
            }
            else
            {
                Debug.LogError("Failed to retrieve highscore. Status: " + request.error);

                OnRetrieveLeaderboardFailed?.Invoke("Failed to retrieve highscore. Status: " + request.error);
            }
        }
        catch (HttpRequestException)
        {
            Debug.LogError("Failed to retrieve highscore. Status: " + request.error);

            OnRetrieveLeaderboardFailed?.Invoke("Failed to retrieve highscore. Status: " + request.error);
        }
    }


    /// <summary>
    /// Checks the password pair with ValidatePassword, then the name with ValidateUsername, and
    /// stops at the first rejection with a null RequestResponse. Only after the server accepts does
    /// it store the new credentials and e-mail; CurrentUserID and Wallet stay untouched.
    /// </summary>
    public IEnumerator _CreateAccountRestAPIPOST(string username, string password, string confirmpw, string email, Action<bool, string, RequestResponse> callback = null)
    {
        bool valid = ValidatePassword(out string message, password, confirmpw);
        if (!valid)
        {
            StatusText = message;
            callback?.Invoke(false, message, null);
            yield break;
        }
        valid = ValidateUsername(out string usernameMessage, username);
        if (!valid)
        {
            StatusText = usernameMessage;
            callback?.Invoke(false, usernameMessage, null);
            yield break;
        }
        StatusText = "Creating account...";
        Dictionary<string, string> userData = new Dictionary<string, string>
        {
            { "username", username },
            { "password", password },
            { "email", email }
        };
        string jsonUserData = JsonConvert.SerializeObject(userData);
        string p2eServerEndpoint = runtime.GlobalVars.P2EServerEndpoint;
        string p2eCreateAccountEndpoint = runtime.GlobalVars.P2ECreateAccountEndpoint;

        string url = p2eServerEndpoint + p2eCreateAccountEndpoint;
        RequestResponse responseObj = new RequestResponse();

        yield return new WaitForSeconds(2f);
        yield return CreateRequest(jsonUserData, url, responseObj);
        yield return new WaitForSeconds(2f);

        if (responseObj.success)
        {
            runtime.GlobalVars.CurrentPassword = password;
            runtime.GlobalVars.CurrentUsername = username;
            runtime.GlobalVars.EMail = email;
        }

        callback?.Invoke(responseObj.success, responseObj.message, responseObj);
    }
    
    /// <summary>
    /// Posts to the same create-account endpoint as _CreateAccountRestAPIPOST, but sends password,
    /// e-mail and wallet without a username. An empty or null wallet is rejected locally before any
    /// request is made.
    /// </summary>
    public IEnumerator _EnhanceAccountRestAPIPOST(string username, string password, string confirmpw, string email, string wallet, Action<bool, string, RequestResponse> callback = null)
    {
        bool valid = ValidatePassword(out string message, password, confirmpw);
        if (!valid)
        {
            StatusText = message;
            callback?.Invoke(false, message, null);
            yield break;
        }
        if (String.IsNullOrEmpty(wallet))
        {
            StatusText = "Wallet address is required!";
            callback?.Invoke(false, "Wallet address is required!", null);
            yield break;
        }
        StatusText = "Enhancing account...";
        Dictionary<string, string> userData = new Dictionary<string, string>
        {
            { "password", password },
            { "email", email},
            {"wallet", wallet }
        };
        string jsonUserData = JsonConvert.SerializeObject(userData);
        string p2eServerEndpoint = runtime.GlobalVars.P2EServerEndpoint;
        string p2eCreateAccountEndpoint = runtime.GlobalVars.P2ECreateAccountEndpoint;

        string url = p2eServerEndpoint + p2eCreateAccountEndpoint;
        RequestResponse responseObj = new RequestResponse();

        yield return new WaitForSeconds(2f);
        yield return CreateRequest(jsonUserData, url, responseObj);
        yield return new WaitForSeconds(2f);

        if (responseObj.success)
        {
            runtime.GlobalVars.EMail = email;
        }

        callback?.Invoke(responseObj.success, responseObj.message, responseObj);
    }

    public IEnumerator _LinkWalletRestAPIPOST(string username, string password, string newwallet, Action<bool, string, RequestResponse> callback = null)
    {
        Debug.Log("Create Account Request Started");
        StatusText = "Assigning wallet to account...";
        Dictionary<string, string> userData = new Dictionary<string, string>
        {
            { "username", username},
            { "password", password },
            { "new_wallet", newwallet}
        };
        string jsonUserData = JsonConvert.SerializeObject(userData);
        string p2eServerEndpoint = runtime.GlobalVars.P2EServerEndpoint;
        string p2eLinkWalletEndpoint = runtime.GlobalVars.P2ELinkWalletEndpoint;

        string url = p2eServerEndpoint + p2eLinkWalletEndpoint;
        RequestResponse responseObj = new RequestResponse();

        yield return new WaitForSeconds(2f);
        yield return CreateRequest(jsonUserData, url, responseObj);
        yield return new WaitForSeconds(2f);

        if (responseObj.success)
        {
            // The stored wallet is replaced only after the server confirms; IsWalletValid is not
            // updated here.
            runtime.GlobalVars.Wallet = newwallet;
        }

        callback?.Invoke(responseObj.success, responseObj.message, responseObj);
    }

    /// <summary>
    /// Sends e-mail and wallet to the recovery endpoint and only reports the outcome; no local
    /// state changes.
    /// </summary>
    public IEnumerator _RecoverPasswordAPIPOST(string email, string wallet, Action<bool, string, RequestResponse> callback = null)
    {
        Debug.Log("Create Account Request Started");
        Dictionary<string, string> userData = new Dictionary<string, string>
        {
            { "email", email },
            { "wallet", wallet }
        };
        string jsonUserData = JsonConvert.SerializeObject(userData);
        string p2eServerEndpoint = runtime.GlobalVars.P2EServerEndpoint;
        string p2eRecoverPasswordEndpoint = runtime.GlobalVars.P2ERecoverPasswordEndpoint;

        string url = p2eServerEndpoint + p2eRecoverPasswordEndpoint;
        RequestResponse responseObj = new RequestResponse();

        yield return new WaitForSeconds(2f);
        yield return CreateRequest(jsonUserData, url, responseObj);
        yield return new WaitForSeconds(2f);

        callback?.Invoke(responseObj.success, responseObj.message, responseObj);
    }

    /// <summary>
    /// Clears the session fields and wallet state, tells HODLWalletConnectService to disconnect,
    /// then raises OnDisconnected. CurrentPassword is left as it is, and the next successful login
    /// overwrites it.
    /// </summary>
    public void Disconnect()
    {
        runtime.GlobalVars.CurrentUsername = "";
        runtime.GlobalVars.CurrentUserID = "";
        runtime.GlobalVars.EMail = "";
        runtime.GlobalVars.Wallet = "";
        runtime.GlobalVars.IsWalletValid = false;
        HODLWalletConnectService.Instance.Disconnect();
        OnDisconnected?.Invoke(runtime);
    }

    /// <summary>
    /// Reads the cookie string, unescapes it and splits it on ';' to find the entry that starts
    /// with "k=". Its value uses the layout of the outgoing header: the last 16 characters are the
    /// vector and the rest is the cipher text. That text is decrypted and read as
    /// CommunicationData, and the method returns its user field. With no matching entry it returns
    /// an empty string; a value shorter than 16 characters makes Substring throw.
    /// </summary>
    public string GetUsername()
    {
        string cookName = "k=";

        string[] c = System.Uri.UnescapeDataString(HODLCookieManager.Cookie).Split(';');


        foreach (string j in c)
        {
            string ce = j.Trim();
            if (ce.StartsWith(cookName))
            {
                string rawString = ce.Substring(cookName.Length);
                string iv = rawString.Substring(rawString.Length - 16);
                string encryptedString = rawString.Substring(0, rawString.Length - 16);

                string decryptedComm = HODLCryptoLibrary.DecryptMessage(iv, encryptedString);

                CommunicationData communication = JsonUtility.FromJson<CommunicationData>(decryptedComm);

                return communication.user;
            }
        }
        return string.Empty;
    }
    /// <summary>
    /// Calls the key endpoint and, on success, stores the answer's status field as
    /// runtime.GlobalVars.InitialisationVector, which every encrypted call reads right afterwards.
    /// A connection or protocol error also opens an error dialog. The calls in this class pass no
    /// callback, so after a failure they continue with whatever vector was stored before.
    /// </summary>
    public IEnumerator RetrieveKey(Action<bool, string> callback = null)
    {
        string p2eServerEndpoint = runtime.GlobalVars.P2EServerEndpoint;
        string p2eKeyEndpoint = runtime.GlobalVars.P2EKeyEndpoint;

        string url = p2eServerEndpoint + p2eKeyEndpoint;
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.ProtocolError || request.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError("Failed to retrieve Key: " + request.error);
                callback?.Invoke(false, request.error);
                HODLErrorService.ShowError("Failed to retrieve Key data", request.error, "Error");
            }
            else
            {
                KeyResponse response = JsonUtility.FromJson<KeyResponse>(request.downloadHandler.text);
                if (response.success)
                {
                    runtime.GlobalVars.InitialisationVector = response.status;
                    callback?.Invoke(true, "success");
                }
                else
                {
                    callback?.Invoke(false, request.error);
                }

            }
        }

    }
    /// <summary>
    /// The start date plays no part in the result. It is the whole days from now until end,
    /// truncated toward zero, so 2.9 days left gives 2 and an end already past gives zero or a
    /// negative count.
    /// </summary>
    public int CalculateRemainingDays(DateTime start, DateTime end)
    {
        TimeSpan remainingTime = end - DateTime.Now;
        return remainingTime.Days;
    }
    /// <summary>
    /// Both strings must parse with DateTime.TryParse under the current culture, otherwise
    /// ArgumentException is thrown. The start value is only validated, and the count is truncated
    /// the same way as in the DateTime overload.
    /// </summary>
    public int CalculateRemainingDays(string startString, string endString)
    {

        DateTime seasonStart;
        if (!DateTime.TryParse(startString, out seasonStart))
        {
            throw new ArgumentException("Invalid start date format");
        }

        DateTime seasonEnd;
        if (!DateTime.TryParse(endString, out seasonEnd))
        {
            throw new ArgumentException("Invalid end date format");
        }

        TimeSpan remainingTime = seasonEnd - DateTime.Now;
        return remainingTime.Days;
    }


    /// <summary>
    /// Loads a TextAsset by resource path without its extension, so the file must sit under a
    /// Resources folder. When the file is missing it logs an error and returns null.
    /// </summary>
    public static string LoadJsonFromFile(string fileName)
    {
        TextAsset jsonFile = Resources.Load<TextAsset>(fileName);
        if (jsonFile != null)
        {

            return jsonFile.text;
        }
        else
        {
            Debug.LogError("Cannot find JSON file: " + fileName);
            return null;
        }
    }

    /// <summary>
    /// Shared transport for the account calls. It fetches a fresh key, puts the processed JSON into
    /// the "k" header and sends an empty "{}" body with the given method. The outcome is written
    /// into response instead of being returned, so callers may read response only after yielding on
    /// this coroutine.
    /// </summary>
    private IEnumerator CreateRequest(string jsondata, string url, RequestResponse response, string request_method = "POST")
    {
        yield return RetrieveKey();

        string result = (HODLCryptoLibrary.EncryptMessage(runtime.GlobalVars.InitialisationVector, jsondata)) + runtime.GlobalVars.InitialisationVector;

        var request = new UnityWebRequest(url, request_method);
        request.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes("{}"));
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        request.SetRequestHeader("k", result);

        yield return request.SendWebRequest();
        
        // Any non-success result takes this branch, HTTP error codes included, and the body may
        // still hold a JSON error description.
        if (request.result != UnityWebRequest.Result.Success)
        {
            string serverResponse = request.downloadHandler.text;
            JObject responseObject = null;
            try
            {
                responseObject = JObject.Parse(serverResponse);
            }
            catch (Exception) // no answer, or an error page that is not JSON
            {
            }
            // Picks error.message when the body has the shape {"error":{"message":...}}; otherwise
            // the value is null and the transport error text is used instead.
            string message = (string)(responseObject?["error"]?["message"]);
            response.response = serverResponse;

            response.success = false;
            response.message = message;

            if (!string.IsNullOrEmpty(message))
            {

                response.message = message;
                StatusText = response.message;
            }
            else
            {
                response.message = request.error;
                StatusText = request.error;
            }
            
            // Parsing an empty JObject when the body was not JSON keeps responseDictionary
            // non-null on this error path.
            response.responseDictionary = JsonUtils.ParseJson(responseObject ?? new JObject());
            
           Debug.Log("Server Response: " + response.response);

            yield break;
        }
        else
        {
            string serverResponse = request.downloadHandler.text;
            // An empty success body counts as failure, so callers never see success without
            // content; responseDictionary stays null in this case.
            if (string.IsNullOrEmpty(serverResponse))
            {
                response.success = false;
                response.message = "Empty response from server";
                response.response = "";
                StatusText = "Empty response from server";
               
                yield break;
            }

            // A non-empty body that is not JSON throws here, outside any try block.
            var responseObject = JObject.Parse(serverResponse);
            response.success = request.result == UnityWebRequest.Result.Success;
            // The message becomes the body's status field, or null when that field is absent, and
            // is also posted as the status text.
            response.message = (string)responseObject["status"];
            response.response = request.downloadHandler.text;
            
            response.responseDictionary = JsonUtils.ParseJson(responseObject);
            
            Debug.Log("Server Response: " + response.response);
            StatusText = response.message;
        }
    }
    /// <summary>
    /// The rules apply in order, and the first one that fails sets the message: 3 to 16 characters,
    /// no whitespace, letters or digits only. For example, "ab" fails on length, and "player one"
    /// fails on the space before the letter check runs. char.IsLetterOrDigit accepts non-Latin
    /// letters, so "über7" passes. A null username throws.
    /// </summary>
    public bool ValidateUsername(out string message, string username)
    {
        if (username.Length < 3)
        {
            message = "Username must be at least 3 characters long!";
            return false;
        }

        if (username.Length > 16)
        {
            message = "Username cannot be longer than 16 characters!";
            return false;
        }

        if (username.Any(char.IsWhiteSpace))
        {
            message = "Username must not contain spaces!";
            return false;
        }

        if (!username.All(char.IsLetterOrDigit))
        {
            message = "Username can only contain letters and numbers!";
            return false;
        }

        message = "Username is valid!";
        return true;
    }
}
