/*
 * Contract for refreshing a toggle's visuals on demand; ToggleObjectSwap implements it.
 */
namespace Essentials.UI.UIElements
{
    public interface IToggleEffect
    {
        void UpdateToggleState();
    }
}
