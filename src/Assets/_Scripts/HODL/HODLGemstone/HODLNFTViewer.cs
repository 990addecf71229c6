/*
 * Loads the player's gemstones into an inventory and shows the selected one in a viewer slot.
 * Wallet data from HODLRestService is converted into gemstone items, and clicks on any slot
 * (including pages added later by the multi-page inventory) are routed to one selection handler.
 * That handler copies the clicked item into ViewerSlot and moves the highlight. When ViewerSlot
 * reports a change, the item is mirrored into ViewerPoint.
 */
using Essentials;
using Essentials.UI.UIElements;
using System.Collections.Generic;
using UnityEngine;

public class HODLNFTViewer : MonoBehaviour
{
    public Inventory GemstoneInventory;
    public InventoryMultiPage MultiPageInventory;
    public List<HODLGemstone> TestGemstones;
    public ItemSlot ViewerPoint;
    public InventorySlot ViewerSlot;
    /// <summary>
    /// Not read or written by the shown code.
    /// </summary>
    public bool EquipingDone = false;
    public AlphaFade Highlighting;
    public AlphaFade NoGemLayer;

    private void Start()
    {
        HODLRestService.OnRetrieveWalletData += HODLRestService_OnRetrieveWalletData;
        // Test gemstones are added only when running in the editor, so builds show only wallet
        // data.
        if (Application.isEditor)
        {
            for (int i = 0; i < TestGemstones.Count; i++)
            {
                GemstoneInventory.AddItem(TestGemstones[i], 0);
            }
        }

        ViewerSlot._onItemChanged += ViewerSlot__onItemChanged;

        // Left, right and double clicks all do the same thing: select the slot.
        for (int i = 0; i < GemstoneInventory.SlotCollection.childCount; i++)
        {
            GemstoneInventory.GetSlot(i)._onLeftClick += HODLNFTViewer__onDoubleClick;
            GemstoneInventory.GetSlot(i)._onDoubleClick += HODLNFTViewer__onDoubleClick;
            GemstoneInventory.GetSlot(i)._onRightClick += HODLNFTViewer__onDoubleClick;
        }

        // Preselects the first slot so the viewer is not empty at start.
        HODLNFTViewer__onDoubleClick(GemstoneInventory.GetSlot(0));

        MultiPageInventory.OnInventoryCreated += MultiPageInventory_OnInventoryCreated;
    }

    private void HODLRestService_OnRetrieveWalletData(HODLRestService.RequestResponse obj)
    {
        // Responses for other asset types are ignored so they do not clear the gem inventory.
        if (obj.assetType != "Gem Fighter") return;

        // The inventory is emptied before checking success, so a failed or empty response leaves
        // no stale gems behind.
        GemstoneInventory.RemoveAllItems();

        if (obj.success || obj.message == "ok")
        {
            var loadedAssets = obj.GetAssetList();
            // An empty asset list is treated the same as a failure and shows the no-gem layer.
            if (loadedAssets.Count == 0)
            {
                NoGemLayer.Show();
                return;
            }
            foreach (var asset in loadedAssets)
            {
                var key = asset.Key;
                var dictionary = asset.Value as Dictionary<string, object>;

                var hodlGemstone = HODLGemstoneConverter.ConvertToHODLGemstone(key, dictionary);

                GemstoneInventory.AddItem(hodlGemstone, 0);
            }
        }
        else
        {
            NoGemLayer.Show();
        }
    }

    /// <summary>
    /// Pages created after Start need the same click wiring as the base inventory.
    /// </summary>
    private void MultiPageInventory_OnInventoryCreated(Inventory obj)
    {
        for (int i = 0; i < obj.SlotCollection.childCount; i++)
        {
            obj.GetSlot(i)._onLeftClick += HODLNFTViewer__onDoubleClick;
            obj.GetSlot(i)._onDoubleClick += HODLNFTViewer__onDoubleClick;
            obj.GetSlot(i)._onRightClick += HODLNFTViewer__onDoubleClick;
        }
    }

    private void HODLNFTViewer__onDoubleClick(InventorySlot caller)
    {
        // Clears the viewer slot before setting the new item, so the slot only ever holds the
        // latest selection.
        ViewerSlot.RemoveItem();
        ViewerSlot.setItem(caller.ITEM);

        // The highlight moves only for items whose Validate is true; otherwise it stays on the
        // previously selected slot.
        if (ViewerSlot.ITEM.Validate)
        {
            Highlighting.transform.SetParent(caller.transform);
            Highlighting.transform.position = caller.transform.position;
            Highlighting.Show();
        }
    }

    private void ViewerSlot__onItemChanged(InventorySlot caller)
    {
        ViewerPoint.Item = caller.ITEM;
    }

    private void OnDestroy()
    {
        // Only the static REST event is unsubscribed here, because it outlives this component.
        HODLRestService.OnRetrieveWalletData -= HODLRestService_OnRetrieveWalletData;
    }

    public void SelectSlot(int slot)
    {
        HODLNFTViewer__onDoubleClick(GemstoneInventory.GetSlot(slot));
    }

}
