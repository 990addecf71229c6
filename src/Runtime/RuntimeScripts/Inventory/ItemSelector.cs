/*
 * Marks one slot as the selection on right click by moving a marker under it, and exposes the
 * selected slot's item through static members shared by all selectors. When the selected slot's
 * item changes, the marker is hidden if the slot emptied, and the selection event is raised again
 * so listeners re-read the item. Q and E also step three static angles.
 */
using UnityEngine; 

public class ItemSelector : SlotBehaviour
{
    public delegate void OnSelectionChanged();

    public static event OnSelectionChanged _onSelectionChanged;

    public static InventorySlot currentSelection;
    public RectTransform marker;
 
    /// <summary>
    /// Gives the empty item when nothing is selected, so callers can test Validate instead of
    /// checking for null.
    /// </summary>
    public static BasicItem _ITEM
    {
        get
        {
            if (currentSelection)
                return currentSelection.ITEM;

            return BasicItem.NullObject;
        }
    }

    public static float DirectionHexagon = 0;
    public static float DirectionGemstone= 0;
    public static float DirectionTriangle = 0;
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        { 
            // Each press of E adds 30, 60 and 120, so one press from zero gives 30, 60 and 120.
            // The values are not wrapped.
            DirectionGemstone += 30;
            DirectionHexagon += 60;
            DirectionTriangle += 120;
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            DirectionGemstone -= 30;
            DirectionHexagon -= 60;
            DirectionTriangle -= 120;
        }


    }


    protected override void OnRightClick(InventorySlot caller)
    {
        if (caller.ITEM.Validate)
        {
            currentSelection = caller;

            marker.SetParent(caller.transform);
            marker.localPosition = new Vector3();
            // As the first sibling, the marker draws behind the slot's other children in UI order.
            marker.SetAsFirstSibling();
            marker.gameObject.SetActive(true);
        }

        // Raised even when the slot was empty and the selection did not change.
        if (_onSelectionChanged != null)
            _onSelectionChanged();

    }

    protected override void OnItemChanged(InventorySlot caller)
    {
        if (caller == currentSelection)
        {
            if (!caller.ITEM.Validate)
            {
                marker.gameObject.SetActive(false);
            }
            // Running the right-click path again re-shows the marker when the slot holds a valid
            // item, and it notifies listeners either way.
            OnRightClick(caller);
        }
    }
}
