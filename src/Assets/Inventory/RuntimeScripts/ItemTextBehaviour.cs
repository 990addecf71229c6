/*
 * Fills a list of text elements from a slot's item. On every change to TargetSlot, the item writes
 * key and value pairs into a dictionary, and each entry shows the value for its Key, or its
 * DefaultText when the item gives none. It subscribes in Awake, fills the texts once straight
 * away, and unsubscribes when destroyed.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ItemTextBehaviour : MonoBehaviour
{
    public InventorySlot TargetSlot;
    Dictionary<string, string> ItemInformation = new Dictionary<string, string>();

    [System.Serializable]
    public class ItemTextEntry 
    {
        public string Key;
        public TextMeshProUGUI TextElement;
        public string DefaultText = "";
    }

    public List<ItemTextEntry> Entries;

    void Awake()
    {
        TargetSlot._onItemChanged += TargetSlot__onItemChanged;
        TargetSlot__onItemChanged(TargetSlot);
    }

    private void TargetSlot__onItemChanged(InventorySlot caller)
    { 
        // Cleared first so keys from the previous item do not stay behind and show stale text.
        ItemInformation.Clear();
        caller.ITEM.CreateTooltipInformation(ItemInformation); 

        for (int i=0;i< Entries.Count; i++)
        {
            // List entries that are not assigned are skipped.
            if (Entries[i] != null)
            {
                if (ItemInformation.ContainsKey(Entries[i].Key))
                {
                    Entries[i].TextElement.text = ItemInformation[Entries[i].Key];
                }
                else
                {
                    Entries[i].TextElement.text = Entries[i].DefaultText;
                }
            }
        }
    }

    private void OnDestroy()
    {
        TargetSlot._onItemChanged -= TargetSlot__onItemChanged;
    }
}
