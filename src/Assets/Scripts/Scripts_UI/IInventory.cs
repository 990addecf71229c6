/*
 * Event-system handler contract, so ExecuteEvents can deliver HasChanged with an index.
 */
namespace UnityEngine.EventSystems
{
    public interface IInventory : IEventSystemHandler
    {
        void HasChanged(int Index);
    }
}
