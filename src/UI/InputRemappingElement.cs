/*
 * Shows an input action's bindings as buttons and keeps the player's custom paths in PlayerPrefs
 * under "BINDING_{RemapIdentifier}_{index}". LoadBinding clones the template button once per
 * binding and wires each clone to SystemControlls.StartRemapping. It then hides the template and
 * replays any saved paths into InputManagement. LoadBinding must run before SaveBinding or
 * ResetBinding, since it creates the BindingElements list they walk. InputRemappingBinding shows
 * one path split into a device label and a control name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

public class InputRemappingBinding : MonoBehaviour
{
    public int BindingIndex;
    public Button RemapButton;

    [SerializeField] private TextMeshProUGUI RemapButtonText;
    [SerializeField] private TextMeshProUGUI RemapButtonControl;

    private string remapText;
    /// <summary>
    /// Setting the text also refreshes both labels, so every assignment updates the button display.
    /// </summary>
    public string RemapText { get => remapText; set { remapText = value; FormatControlPath(value); } } // Now private with public access

    public void FormatControlPath(string controlPath)
    {
        // "<Keyboard>/space" gives group 1 "Keyboard" and group 2 "space", shown as "KEYBOARD" and
        // "Space"; "<Gamepad>/buttonSouth" shows "GAMEPAD" and "A". Text with no slash, such as
        // the rebinding prompt, fails the match and is shown whole.
        Match match = Regex.Match(controlPath, @"^<?/?([^>/]+)>?/(.+)$");

        if (!match.Success)
        {
            RemapButtonText.text = controlPath; // Fallback to original path
            RemapButtonControl.text = "";
            return;
        }

        RemapButtonControl.text = match.Groups[1].Value.ToUpper(); // Device type
        RemapButtonText.text = FormatControlName(match.Groups[2].Value); // Control name
    }

    private string FormatControlName(string rawControl)
    {
        switch (rawControl.ToLower())
        {
            case "buttonsouth":  return "A";
            case "buttonnorth":  return "Y";
            case "buttoneast":   return "B";
            case "buttonwest":   return "X";
            // Group 2 always holds at least one character, so rawControl[0] exists.
            default:             return char.ToUpper(rawControl[0]) + rawControl.Substring(1); // Capital first letter
        }
    }
}

public class InputRemappingElement : MonoBehaviour
{
    public string RemapIdentifier;

    public InputRemappingBinding RemapTemplate;
    public Button RemoveBindingButton;

    public Transform RemapButtonContainer;

    public string DefaultText;

    private List<InputRemappingBinding> BindingElements;

    private void Start()
    {
        RemoveBindingButton.onClick.AddListener(ResetBinding);
    }

    public void SaveBinding()
    {
        // Save the binding to PlayerPrefs
        for (int i = 0; i < BindingElements.Count; i++)
        {
            // The index in the key is the binding's position in the action, the same index
            // LoadBinding reads back.
            PlayerPrefs.SetString($"BINDING_{RemapIdentifier}_{i}", BindingElements[i].RemapText);
        }
    }

    public void LoadBinding(SystemControlls systemControlls)
    {
        ReadOnlyArray<UnityEngine.InputSystem.InputBinding> bindings = InputManagement.Instance.GetBinding(RemapIdentifier);

        BindingElements = new List<InputRemappingBinding>();

        for (int i = 0; i < bindings.Count; i++)
        {
            var binding = bindings[i];

            InputRemappingBinding bindingElement = Instantiate(RemapTemplate, RemapButtonContainer);
            bindingElement.RemapText = binding.path;
            bindingElement.BindingIndex = i;
            // bindingElement is declared inside the loop, so each lambda captures its own clone
            // and each button remaps only its own binding.
            bindingElement.RemapButton.onClick.AddListener(() => { systemControlls.StartRemapping(this, bindingElement); });
            BindingElements.Add(bindingElement);
        }

        // The template is hidden only after cloning, so the clones copy it while it is still
        // active.
        RemapTemplate.gameObject.SetActive(false);

        for (int i = 0; i < BindingElements.Count; i++)
        {
            if (PlayerPrefs.HasKey($"BINDING_{RemapIdentifier}_{i}"))
            {
                // HasKey was checked, so the fallback argument is never used here.
                BindingElements[i].RemapText = PlayerPrefs.GetString($"BINDING_{RemapIdentifier}_{i}", BindingElements[i].RemapText); // Default to current binding path

                // Saved paths are pushed into the live input actions as well as the labels.
                InputManagement.Instance.RemapAction(RemapIdentifier, i, BindingElements[i].RemapText);
            }
        }
    }

    internal void ResetBinding()
    {
        var bindings = InputManagement.Instance.GetBinding(RemapIdentifier);

        for (int i = 0; i < BindingElements.Count; i++)
        {
            PlayerPrefs.DeleteKey($"BINDING_{RemapIdentifier}_{i}");

            InputManagement.Instance.ResetBinding(RemapIdentifier, i);
            // Indexes bindings with the same i, so the action must still have at least
            // BindingElements.Count bindings.
            BindingElements[i].RemapText = bindings[i].path;
        }
    }
}
