/*
 * Spreads overflow from a base Inventory across extra Inventory pages cloned from a template,
 * showing one page at a time with a "current/total" label and left and right buttons. Once
 * Initialize has run, the page list holds the base inventory at index 0. When the base inventory
 * reports it is full, the item goes to the first extra page with an empty slot, and a new page is
 * made when none has one. Clearing the base inventory destroys the extra pages and returns to page
 * 0.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryMultiPage : MonoBehaviour, IInventoryBehavior
{
    public List<Inventory> AdditionalInventories = new List<Inventory>();
    public Inventory BaseInventory;
    public Inventory AdditionalInventoryTemplate;
    public int CurrentPage = 0;
    public TextMeshProUGUI PageNumberText;

    public Button TurnLeftButton;
    public Button TurnRightButton;

    public event Action<Inventory> OnInventoryCreated;
    bool isInitialized;

    

    public void Initialize()
    {
        // The flag stops a second call from subscribing the handlers twice and adding the base
        // inventory to the list again.
        if (isInitialized)
            return;

        isInitialized = true;

        BaseInventory.OnInventoryFull += InventoryTemplate_OnInventoryFull;
        BaseInventory.OnRemoveAllItems += BaseInventory_OnRemoveAllItems;

        AdditionalInventories.Add(BaseInventory); 

        CurrentPage = 0;
        SetPage(CurrentPage);
    }

    private void BaseInventory_OnRemoveAllItems()
    {
        // Starts at 1 so the base inventory, which raised this event, is neither emptied again nor
        // destroyed.
        for (int i = 1; i < AdditionalInventories.Count; i++)
        {
            AdditionalInventories[i].RemoveAllItems();
            DestroyImmediate(AdditionalInventories[i].gameObject);
        }
        AdditionalInventories.Clear();

        AdditionalInventories.Add(BaseInventory);

        CurrentPage = 0;
        SetPage(CurrentPage);
    }

    private void OnDestroy()
    {
        BaseInventory.OnInventoryFull -= InventoryTemplate_OnInventoryFull;
        BaseInventory.OnRemoveAllItems -= BaseInventory_OnRemoveAllItems;
    }

    private void InventoryTemplate_OnInventoryFull(BasicItem item, int position)
    {
        // Index 0 is skipped because the base inventory is the one that just reported it is full.
        for(int i=1;i< AdditionalInventories.Count; i++)
        {
            if(AdditionalInventories[i].FindEmptySlot() != -1)
            {
                AdditionalInventories[i].AddItem(item, AdditionalInventories[i].FindEmptySlot());
                // Re-applying the current page updates the page count in the label and hides a
                // page that was just instantiated, unless it is the page on show.
                SetPage(CurrentPage);
                return;
            } 
        }  

        // The new page is initialized by CreateInventory, so the recursive call below finds its
        // empty slot. The loop ends only if the template starts with at least one empty slot.
        CreateInventory();

        InventoryTemplate_OnInventoryFull(item, position);
    }

    private void CreateInventory()
    {
        var inven = Instantiate(AdditionalInventoryTemplate, transform);
        AdditionalInventories.Add(inven);
        inven.Initialize();
        OnInventoryCreated?.Invoke(inven);
    }
     
    public void NextPage()
    {
        CurrentPage++;
        // Example: with three pages and the view on index 2, NextPage gives 3, and the clamp
        // brings it back to 2, so the label stays "3/3".
        CurrentPage = Mathf.Clamp(CurrentPage, 0, AdditionalInventories.Count - 1);
        
        SetPage(CurrentPage);
    }

    public void PreviousPage()
    {
        CurrentPage--;
        CurrentPage = Mathf.Clamp(CurrentPage, 0, AdditionalInventories.Count - 1);
         
        SetPage(CurrentPage);
    }


    public void SetPage(int page)
    {
        if (AdditionalInventories.Count == 0)
            return;

        // Only the argument is clamped here, and CurrentPage is kept by the callers.
        page = Mathf.Clamp(page, 0, AdditionalInventories.Count - 1);

        for (int i = 0; i < AdditionalInventories.Count; i++)
            AdditionalInventories[i].gameObject.SetActive(false);

        AdditionalInventories[page].gameObject.SetActive(true);

        // The label counts from one, so index 1 of three pages shows "2/3".
        PageNumberText.text = string.Format("{0}/{1}", page + 1, AdditionalInventories.Count);

        // Each button is optional: left is disabled on the first page and right on the last.
        if (TurnLeftButton)
            TurnLeftButton.interactable = page > 0;

        if (TurnRightButton)
            TurnRightButton.interactable = page < AdditionalInventories.Count - 1;

    }
}
