using UnityEngine;

// The player's crypto wallet session (WalletConnect): connects to the wallet and keeps its address. The account's wallet
// known from a login is assigned without a connection. Nothing in the game listens to the session's own events, so the
// _NoEvent variants connect in the same way.
public class HODLWalletConnectService : MonoBehaviour
{
    public static HODLWalletConnectService Instance { get; private set; }

    public bool IsConnected { get; private set; }
    public bool ConnectionWasSuccesful { get; private set; }

    string wallet = "";

    private void Awake()
    {
        Instance = this;
    }

    public void WalletConnect()
    {
        WalletConnect_NoEvent();
    }

    public void WalletConnect_NoEvent()
    {
        string address = Browser.Wallet.Connect();
        IsConnected = ConnectionWasSuccesful = address != null;
        if (IsConnected)
            wallet = address;
    }

    public string GetWallet()
    {
        return wallet;
    }

    public void AssignAddressNoEvent(string address)
    {
        wallet = address ?? "";
    }

    public void Disconnect()
    {
        wallet = "";
        IsConnected = ConnectionWasSuccesful = false;
    }
}
