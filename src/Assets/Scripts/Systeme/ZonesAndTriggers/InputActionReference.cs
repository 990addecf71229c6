/// <summary>
/// The names of the game's input actions that zones ask for (nameof gives the name).
/// </summary>
public enum InputActionReference
{
    Aktion
}
