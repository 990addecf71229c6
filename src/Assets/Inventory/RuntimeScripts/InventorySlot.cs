/*
 * A selectable UI slot that keeps its item in a child SlotContent, built on demand, and accepts
 * items dragged from other slots. OnDrop checks a chain of per-slot rules on both the sending and
 * the receiving slot. It then swaps the two items and asks the nearest IInventory above each slot
 * to refresh its cached entry. Clicks are passed on as left, right and double-click events, a
 * double click being two or more non-right clicks within 0.25 seconds. Hovering shows the owning
 * inventory's tooltip, and static fields hold state shared by every slot, such as whether the last
 * drop succeeded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SwapEventArgs : System.EventArgs
{
    public BasicItem oldItem;
    public BasicItem newItem;

    public SwapEventArgs(BasicItem OldItem, BasicItem NewItem )
    { 
        oldItem = OldItem;
        newItem = NewItem;
    }
}

public class InventorySlot : Selectable, IDropHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public int Index;

    public ItemType ItemFilter;
    public bool UseItemFilter;
    public bool FillOnly;
    public bool SendOnly;
    public bool TargetMustBeEmpty;
    /// <summary>
    /// An inverted view of Selectable.interactable: a locked slot is also non-interactable, and
    /// OnDrop refuses it.
    /// </summary>
    public bool Locket
    {
        get { return !interactable; }
        set { interactable = !value; }

    }
    public List<InventorySlot> ForbiddenOriginSlots = new List<InventorySlot>();

    /// <summary>
    /// Each read searches the children, inactive ones included, and builds a new container when
    /// none is found. So reading ITEM, or calling RemoveItem on a slot with no container, can add a
    /// child.
    /// </summary>
    public SlotContent ItemContainer
    {
        get
        {
            var container = GetComponentInChildren<SlotContent>(true); 

            if (container)
                return container;

            GameObject go = new GameObject("SlotContent");
            go.transform.SetParent(transform); 
            var slotCont = go.AddComponent<SlotContent>();
            go.AddComponent<RectTransform>();
            // SlotContent switches this CanvasGroup's blocksRaycasts and this fitter's mode while
            // dragging, so both components must exist.
            go.AddComponent<CanvasGroup>();
            var aRat = go.AddComponent<AspectRatioFitter>();

            aRat.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            go.transform.localPosition = new Vector3();
            go.transform.localScale = new Vector3(1, 1, 1);
            go.transform.localRotation = Quaternion.identity;
            return slotCont;
        }       
    }

    public bool NoDragging;

    public static bool ControllerIsUsed= false;

    public static Selectable lastselection;
    public BasicItem ITEM { get => ItemContainer.ITEM; }

    /// <summary>
    /// Reset to false at the start of every OnDrop and set to true only after a completed swap.
    /// </summary>
    public static bool SuccessfulDrop = false;

    public delegate void OnItemChanged(InventorySlot caller);

    public event OnItemChanged _onItemChanged;

    public delegate void OnLeftClick(InventorySlot caller);

    public event OnLeftClick _onLeftClick;

    public AudioSource Dropsound;
    public AudioSource PickUpsound;

    public delegate void OnRightClick(InventorySlot caller);

    public event OnRightClick _onRightClick;

    public delegate void OnDoubleClick(InventorySlot caller);

    public event OnDoubleClick _onDoubleClick;


    public void RemoveItem()
    {
        ItemContainer.removeItem();

        if(_onItemChanged != null)
            _onItemChanged(this);
    }

    public event System.EventHandler<SwapEventArgs> OnItemSwap;

    public bool setItem(BasicItem item)
    {
        // A null item is refused without raising _onItemChanged.
        if (item == null)
            return false;

        // The container returns false when it already holds a valid item, and the change event
        // below is raised either way.
        var res = ItemContainer.setItem(item);

        if (_onItemChanged != null)
            _onItemChanged(this);
        
        return res;
    }

    public void RefreshItem()
    {
        if (ITEM == null)
            return;

        BasicItem item = ITEM;
        // Removing and then setting again re-attaches the item's GUI model and raises
        // _onItemChanged twice.
        RemoveItem();
        setItem(item);
    }


    public void OnDrop(PointerEventData eventData)
    {

        SuccessfulDrop = false;

        // Nothing is done unless a SlotContent drag is in progress.
        if (!SlotContent.ItemBeingDragged)
            return;

        if (UseItemFilter && SlotContent.ItemBeingDragged.ITEM.itemType != ItemFilter)
            return;

        if (Locket)
            return;

        // By the time of the drop, the origin slot already holds a new empty container, because
        // OnBeginDrag cleared it.
        InventorySlot SendingSlot = SlotContent.ItemBeingDragged.startinventoryslot.GetComponent<InventorySlot>();

        // A fill-only slot takes items only while it is empty.
        if (FillOnly && ITEM.Validate)
            return;

        if (SendingSlot == this)
            return;

        // A swap would push this slot's item into a send-only origin, so an occupied target is
        // refused.
        if (SendingSlot.SendOnly && ITEM.Validate)
            return;

        if (SendOnly)
            return;

        if (ForbiddenOriginSlots.Contains(SendingSlot))
            return;

        // Two filtered slots exchange items only when their filters match.
        if (UseItemFilter && SendingSlot.UseItemFilter && ItemFilter != SendingSlot.ItemFilter)
            return;

        if (UseItemFilter && SlotContent.ItemBeingDragged.ITEM.itemType != ItemFilter)
            return;

        if (SendingSlot.TargetMustBeEmpty && ITEM.Validate)
            return;

        // The item going back to a filtered origin must fit that origin's filter. For example, an
        // origin filtered to one type cannot receive a target item of another type.
        if (SendingSlot.UseItemFilter && ITEM.Validate && ITEM.itemType != SendingSlot.ItemFilter)
            return;

        // Raised before the swap: the old item is this slot's current item, the new one is the
        // dragged item, and the sender is null.
        if(OnItemSwap != null)
            OnItemSwap(null, new SwapEventArgs(ITEM, SlotContent.ItemBeingDragged.ITEM));

        //this slot stuff to the other slot

        SendingSlot.setItem(ITEM);
        // Clearing here must come after the copy above and before the setItem below, because a
        // container refuses a new item while it holds a valid one.
        RemoveItem();

        //the other slot stuff to this slot
        setItem(SlotContent.ItemBeingDragged.ITEM);
        // Emptying the dragged container makes OnEndDrag skip returning the item to its origin
        // before destroying the container.
        SlotContent.ItemBeingDragged.removeItem();


        // ExecuteHierarchy walks up from the slot to the first object with an IInventory and calls
        // HasChanged on it. This keeps each inventory's cached list in step after a swap, even
        // when the swap is between two inventories.
        ExecuteEvents.ExecuteHierarchy<IInventory>(SendingSlot.gameObject, null, ((x, y) =>
        { 
           x.HasChanged(SendingSlot.Index); 
         }));

        ExecuteEvents.ExecuteHierarchy<IInventory>(this.gameObject, null, ((x, y) =>
        {
            x.HasChanged(this.Index); 
        }));

        if (Dropsound)
            Dropsound.Play();

        SuccessfulDrop = true;
    }


    int mouseClicks = 0;
    bool mouseClicksStarted = false;
    public void OnPointerClick(PointerEventData eventData)
    {
        // Empty slots ignore clicks entirely, so none of the events fire for them.
        if (!ITEM.Validate)
            return;

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (_onLeftClick != null)
                _onLeftClick(this);
        }

        // Right clicks raise their own event and return before counting, so they never add to a
        // double click.
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            if (_onRightClick != null)
                _onRightClick(this);

            return;
        }


            // Example: for two left clicks 0.1 seconds apart, the first starts the 0.25-second
            // timer and the second only raises the count to 2. checkMouseDoubleClick then raises
            // the double-click event. Middle clicks are counted here too.
            mouseClicks++;
            
            if (mouseClicksStarted)
                return;
            
            mouseClicksStarted = true;
            // Invoke finds the method by its name, so renaming checkMouseDoubleClick means
            // changing this string as well.
            Invoke("checkMouseDoubleClick", 0.25f);

        // Only the click that opens a counting window reaches this call.
        OnDeselect(null);

    }

    public override void OnPointerEnter(PointerEventData eventData)
    {

        if (ITEM.Validate)
        {
            var inventory = GetComponentInParent<Inventory>();
            if (inventory.Tooltip)
            {
                inventory.Tooltip.ShowTooltip(ITEM);

                // Keeps the inventory's z and takes the slot's x and y, so the tooltip sits on the
                // slot.
                var newpos = inventory.transform.position;
                newpos.x = transform.position.x;
                newpos.y = transform.position.y;
                inventory.Tooltip.transform.position = newpos;
            }
        }

        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {

        var inventory = GetComponentInParent<Inventory>();
        if (inventory.Tooltip)
        {
            // The tooltip is hidden on every exit, whether or not an item was shown.
            inventory.Tooltip.HideTooltip();
        }

        base.OnPointerExit(eventData);
    }


    private void checkMouseDoubleClick()
    {
        // Is it a double click?
        if (mouseClicks > 1 && _onDoubleClick != null)
            _onDoubleClick(this);

        // Both are reset so the next click opens a new counting window.
        mouseClicksStarted = false;
        mouseClicks = 0;
    }
}
