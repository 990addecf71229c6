// Stand-in for the browser page that the WebGL build runs in and the crypto wallet the player reaches from it (a browser
// extension or phone app through WalletConnect): not a browser, not a wallet. The host or a test sets the page's cookie and
// the address the wallet holds; connecting to the wallet succeeds only once an address has been set.
namespace Browser
{
    public static class Page
    {
        /// <summary>document.cookie: URL-escaped "name=value" pairs separated by ';'.</summary>
        public static string Cookie { get; set; } = "";
    }

    public static class Wallet
    {
        /// <summary>The address the player's wallet holds; null or empty: no wallet.</summary>
        public static string Address { get; set; }

        /// <summary>Asks the wallet to connect: its address, or null when there is no wallet to connect to.</summary>
        public static string Connect() => string.IsNullOrEmpty(Address) ? null : Address;
    }
}
