/*
 * Fills one reused dictionary from the item and hands it to every IToolTipEntry under this object,
 * inactive ones included, before showing itself.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Shows an item's information: each child IToolTipEntry takes the values it shows.</summary>
public class ToolTip : MonoBehaviour
{
    private readonly Dictionary<string, string> ItemInformation = new Dictionary<string, string>();

    public void ShowTooltip(BasicItem item)
    {
        // Cleared first so that no key from the previous item carries over.
        ItemInformation.Clear();
        item.CreateTooltipInformation(ItemInformation);

        foreach (IToolTipEntry entry in GetComponentsInChildren<IToolTipEntry>(true))
        {
            entry.ApplyToolTip(ItemInformation);
        }
        gameObject.SetActive(true);
    }

    public void HideTooltip()
    {
        gameObject.SetActive(false);
    }
}
