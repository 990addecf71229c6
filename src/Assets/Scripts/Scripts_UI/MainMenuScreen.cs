/*
 * UIScreen subtype that adds nothing; all fading and visibility behaviour is inherited.
 */
namespace Essentials.UI.Screens
{
    public class MainMenuScreen : UIScreen
    {
        public MainMenuScreen() { }
     
    }
}
