/*
 * Lists the descriptions of the engine's active object modifiers in the attached TextMeshPro text,
 * one per line. The text is rebuilt each time the object is enabled.
 */
using TMPro;
using UnityEngine;

public class ActiveModifierDisplay : MonoBehaviour {

    public TextMeshProUGUI textMeshPro;

    void OnEnable() {
        textMeshPro = GetComponent<TextMeshProUGUI>();
        var activeModifiers = ModifierEngine.Instance.activeObjectModifiers;
        if (textMeshPro != null) {
            if (activeModifiers.Count > 0) {
                // Only object modifiers are listed; level modifiers are left out.
                string displayText = "Modifiers: \n\n" + string.Join("\n", activeModifiers.ConvertAll(mod => mod.Description));
                textMeshPro.text = displayText;
            } else {
                textMeshPro.text = "No active modifiers.";
            }
        } else {
            Debug.LogWarning("TextMeshPro component is not set.");
        }
    }



}
