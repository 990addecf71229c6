/*
 * Builds a rich-text credits block from an AudioAttributionList and writes it into a TextMeshPro
 * label each time the component is enabled. The library name comes first in bold, then its link in
 * blue underline, then one block per entry.
 */
using UnityEngine;
using TMPro;

public class AudioCredits : MonoBehaviour
{
    public AudioAttributionList audioAttributionList;
    public TextMeshProUGUI textDisplay;

    private void OnEnable()
    {
        DisplayAttributionText();
    }

    private void DisplayAttributionText()
    {
        // If either reference is unset, the label keeps whatever text it already had.
        if (audioAttributionList == null || textDisplay == null)
        {
            return;
        }

        string displayText = "<b>" + audioAttributionList.LibraryName + "</b>\n";

        displayText += "<i><color=#3498db><u>" + audioAttributionList.LibraryURL + "</u></color></i>\n\n";

        foreach (AudioAttributionEntry entry in audioAttributionList.AttributionEntries)
        {
            displayText += "<size=30><b>Title:</b> " + entry.Title + "\n";
            displayText += "<b>Author:</b> " + entry.Author + "\n";
            displayText += "<b>URL:</b> <color=#3498db><u>" + entry.URL + "</u></color>\n";
            // The closing size tag comes after the blank lines, so the gap between entries is also
            // drawn at size 30.
            displayText += "<b>Attribution:</b> " + entry.Attribution + "\n\n</size>";
        }

        textDisplay.text = displayText;
    }
}
