/*
 * Screen identifiers that UIRoot.EnableScreen compares with each UIScreen.ScreenType. None (-1) is
 * UIRoot's starting value.
 */
namespace Essentials.UI.Screens
{
    public enum UIScreenType
    {
        None = -1,
        Clear = 0,
        LocalisationPermission = 1,
        Scan = 2,
        MainMenu = 3,
        ARMode = 4,
        CommandMode = 5,
        FunFacts = 6,
        Settings = 7,
        CameraPermission = 8,
        Game = 9
    }
}
