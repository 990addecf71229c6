/// <summary>
/// Four wallet connection modes, including preferring a cookie and none.
/// </summary>
public enum WalletConnectMode
{
    Cookie,
    WalletConenct,
    PreferCookie,
    None
}
