using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>One line of the ToolTip: the value of its key (e.g. "ItemName", "ItemEffect_0"), or its default text.</summary>
public class ToolTipEntry : MonoBehaviour, IToolTipEntry
{
    public string Key;
    public TextMeshProUGUI TextElement;
    public string DefaultText = "";

    public void ApplyToolTip(Dictionary<string, string> toolTipInformation)
    {
        if (toolTipInformation.ContainsKey(Key))
        {
            TextElement.text = toolTipInformation[Key];
        }
        else
        {
            TextElement.text = DefaultText;
        }
    }
}
