/*
 * Drives rebinding for a list of InputRemappingElement rows. Initialize waits in 100 ms steps
 * until InputManagement.Instance exists, then has each row load its bindings with this component
 * as the callback target. StartRemapping stores the row and binding being changed. While one is
 * pending, Update scans the keyboard, mouse, gamepad and joystick in that order for a button
 * pressed this frame. RemapInput applies that control path, shows the returned text, saves the
 * row's bindings and clears the pending binding.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;

public class SystemControlls : MonoBehaviour
{
    public List<InputRemappingElement> remappingElements;
    public Button ResetRemappings;

    private InputRemappingBinding currentlyRemappingBinding;
    private InputRemappingElement currentlyRemappingElement;

    void Start()
    {
        Initialize();
    }

    async void Initialize()
    {
        // Loops for as long as InputManagement.Instance stays null, so rows load only once it
        // exists.
        while (InputManagement.Instance == null)
            await Task.Delay(100);

        foreach (InputRemappingElement remappingElement in remappingElements)
        {
            remappingElement.LoadBinding(this);
        }

        ResetRemappings.onClick.AddListener(ResetAllBindings);
    }

    void Update()
    {
        if (currentlyRemappingBinding != null)
        {
            // Listen for any key, mouse, or gamepad input
            if (Keyboard.current != null && Keyboard.current.anyKey.wasPressedThisFrame)
            {
                foreach (var key in Keyboard.current.allKeys)
                {
                    if (key.wasPressedThisFrame)
                    {
                        RemapInput(key.path);
                        // After a keyboard match the other devices are still scanned, but
                        // RemapInput does nothing once the pending binding is cleared.
                        break;
                    }
                }
            }

            if (Mouse.current != null)
            {
                foreach (var control in Mouse.current.allControls)
                {
                    // Only button controls count, so axis movement such as sticks or mouse motion
                    // never completes a rebind.
                    if (control is ButtonControl button && button.wasPressedThisFrame)
                    {
                        RemapInput(button.path);
                        return;
                    }
                }
            }

            if (Gamepad.current != null)
            {
                foreach (var control in Gamepad.current.allControls)
                {
                    if (control is ButtonControl button && button.wasPressedThisFrame)
                    {
                        RemapInput(button.path);
                        return;
                    }
                }
            }

            if (Joystick.current != null)
            {
                foreach (var control in Joystick.current.allControls)
                {
                    if (control is ButtonControl button && button.wasPressedThisFrame)
                    {
                        RemapInput(button.path);
                        return;
                    }
                }
            }
        }
    }

    public void StartRemapping(InputRemappingElement remappingElement, InputRemappingBinding remappingBinding)
    {
        currentlyRemappingElement = remappingElement;
        currentlyRemappingBinding = remappingBinding;
        // The prompt has no slash, so the label shows it whole and leaves the device label empty.
        currentlyRemappingBinding.RemapText = "Press any key..."; // Indicate rebinding mode

    }
    void RemapInput(string newKey)
    {
        if (currentlyRemappingBinding != null)
        {
            // InputManagement returns the text to display, which may differ from the raw control
            // path.
            string actualKeyText = InputManagement.Instance.RemapAction(currentlyRemappingElement.RemapIdentifier, currentlyRemappingBinding.BindingIndex, newKey);

            currentlyRemappingBinding.RemapText = actualKeyText;
            currentlyRemappingElement.SaveBinding();
            // Flushes the prefs to disk right away instead of waiting for a normal quit.
            PlayerPrefs.Save();
            currentlyRemappingBinding = null;
        }
    }

    public void ResetAllBindings()
    {
        for (int i = 0; i < remappingElements.Count; i++)
        {
            remappingElements[i].ResetBinding();
        }
    }

    public void CheckGameController()
    {
        InputManagement.CheckControllerConnection();
    }
}
