/*
 * Declares plain data classes for the game server's requests, responses and session state.
 * GlobalVars keeps endpoint paths and session values, grouped under Inspector headers, and Runtime
 * wraps one instance of it. ResponseData nests Details, Error, Asset and User, and Asset nests
 * AssetType and User. Field names serve as the keys when JsonUtility or another name-based
 * serializer reads or writes these classes.
 */
using System;
using UnityEngine;

[Serializable]
public class GlobalVars
{
    public string P2EGameID;
    [Header("EndPoints")]
    public string P2EServerEndpoint;
    public string P2ELoginEndpoint;
    public string P2EChangeUsernameEndpoint;
    public string P2ESubmitScoreEndpoint;
    public string P2ERetrieveAssetEndpoint;
    public string P2ERetrieveWalletDataEndpoint;
    public string P2EAddAssetEndpoint;
    public string P2EUseAssetEndpoint;
    public string P2EHighscoresEndpoint;
    public string P2ETestConnection;
    public string P2EKeyEndpoint;
    public string P2ECreateAccountEndpoint;
    public string P2ELinkWalletEndpoint;
    public string P2ERecoverPasswordEndpoint;

    [Header("Session Data")]
    public string InitialisationVector;
    public string Wallet;
    public string CurrentUsername;
    public string CurrentPassword;
    public string CurrentUserID;
    public string ErrorMessage;
    public int HODLScoreToSubmit;

    /// <summary>
    /// The "1.0.2" default applies to new instances; a value serialized in a scene or asset
    /// replaces it.
    /// </summary>
    public string RequiredVersion = "1.0.2";
    /// <summary>
    /// This is a property with an internal setter, so Unity neither serializes it nor shows it in
    /// the Inspector.
    /// </summary>
    public string AllowedVersion { get; internal set; }
    public bool IsMaintenance;
    public bool IsWalletValid;
    public string EMail;
    public bool IsMailVerified;
    public int HODLDifficulty;
}

[Serializable]
public class ResponseData
{
    public bool success;
    public string status;
    public string username;
    public string userid;
    public bool maintenance;
    public Asset asset;
    public Error error;
    public string allowedVersion;
    public User user;
    public Details details;
    public string wallet;
}

[Serializable]
public class Details
{
    public User user;
}

[Serializable]
public class Error
{
    public int status;
    public string name;
    public string message;
}

/// <summary>
/// Asset, AssetType and LoginUserPwData lack [Serializable], so Unity's JsonUtility and Inspector
/// skip them when they appear as fields of other classes.
/// </summary>
public class Asset
{
    public int id;
    public string qty;
    public AssetType asset_type;
    public User user;
}

public class AssetType
{
    public string name;
    /// <summary>
    /// Typed as object, so it can hold any JSON value.
    /// </summary>
    public object maximum;
}

[Serializable]
public class User
{
    public string username;
    public string wallet;
    public string userid;
    public string email;
    public string mailVerified;
    public bool blocked;
    public bool confirmed;
}

[Serializable]
public class CommunicationData
{
    public string source;
    /// <summary>
    /// These three default to empty strings, so they are never null when left unset.
    /// </summary>
    public string wallet = "";
    public string user = "";
    public string asset = "";
    public float qty;
    public int score;
    public int difficulty;
    public string game;
    public string checksum;
    public string version;
    public string username;
    public string password;
}

[Serializable]
public class WalletData
{
    public string wallet;
}

[Serializable]
public class KeyResponse
{
    public bool success;
    public string status;
}

[Serializable]
public class Runtime
{
    public GlobalVars GlobalVars;
}

public class LoginUserPwData
{
    public string username;
    public string password;
    public string game;
    public string version;
}
