// The cookies of the page the game runs in (the website's login cookie "k" among them).
public static class HODLCookieManager
{
    public static string Cookie => Browser.Page.Cookie;
}
