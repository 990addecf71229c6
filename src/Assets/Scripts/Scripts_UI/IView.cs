/*
 * Show and hide contract with matching events, implemented by UIScreen here.
 */
namespace Essentials.UI.Screens
{
    public interface IView
    {
        event System.Action OnShow;
        event System.Action OnHide;
        void Show();
        void Hide();
    }
}
