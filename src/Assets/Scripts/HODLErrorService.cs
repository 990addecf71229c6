using UnityEngine;

// Reports a failed call to the game server.
public static class HODLErrorService
{
    public static void ShowError(string title, string message, string kind)
    {
        Debug.LogError($"{kind}: {title}: {message}");
    }
}
