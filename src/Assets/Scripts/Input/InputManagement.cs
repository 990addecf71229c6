/*
 * Keeps one scene-wide input helper. It tracks whether a gamepad or joystick is present and shows
 * a connected or disconnected notice for two seconds when a controller is added or removed. It
 * also wraps rebinding on the PlayerInput action asset. Awake keeps the first instance and
 * destroys later copies. HasGamepad is first set one second after Start and is refreshed on each
 * controller change. GetInputText turns an action's bindings into a bracketed control name for
 * on-screen prompts, choosing keyboard, gamepad or other bindings by which device kind is present.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;
using Essentials.UI.UIElements;
using System.Collections;

public class InputManagement : MonoBehaviour
{
    public PlayerInput playerInput;

    /// <summary>
    /// Assigned in Awake; the static CheckControllerConnection reads it directly, so it needs an
    /// awake instance.
    /// </summary>
    public static InputManagement Instance { get; private set; }
    public bool HasGamepad { get; private set; } // Gamepad-Status


    [SerializeField] public AlphaFade alphaFadeConnected;
    [SerializeField] public AlphaFade alphaFadeDisconnected;

    void Start()
    {
        // Until this delayed call runs, HasGamepad keeps its default of false.
        Invoke(nameof(IsGamePadConnected), 1);
    }


    void Awake()
    {
        // A later copy destroys its whole GameObject and returns before touching Instance, so the
        // first instance stays registered.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        if (playerInput == null)
        {
            playerInput = GetComponent<PlayerInput>();
        }
    }

    private void OnEnable()
    {
        InputSystem.onDeviceChange += OnDeviceChange;
    }

    private void OnDisable()
    {
        InputSystem.onDeviceChange -= OnDeviceChange;
    }

    private void OnDeviceChange(InputDevice device, InputDeviceChange change)
    {
        // Non-controller devices return here, so they skip both the notices and the HasGamepad
        // refresh below.
        if (!(device is Gamepad || device is Joystick))
            return; // a keyboard or mouse: no controller changed

        switch (change)
        {
            case InputDeviceChange.Added:
                Debug.Log("Controller connected: " + device.displayName);
                alphaFadeConnected?.Show();
                StartCoroutine(HideAfterDelay(alphaFadeConnected));
                break;

            case InputDeviceChange.Removed:
                Debug.Log("Controller disconnected: " + device.displayName);
                alphaFadeDisconnected?.Show();
                StartCoroutine(HideAfterDelay(alphaFadeDisconnected));
                break;
        }

        // Runs for every change kind on a controller, not only Added and Removed.
        IsGamePadConnected();
    }

    /// <summary>
    /// Shows the notice matching the last computed HasGamepad rather than querying devices again,
    /// then hides it two seconds later.
    /// </summary>
    public static void CheckControllerConnection()
    {
        if(Instance.HasGamepad)
        {
            Instance.alphaFadeConnected?.Show();
            Instance.StartCoroutine(Instance.HideAfterDelay(Instance.alphaFadeConnected));
        }
        else
        {
            Instance.alphaFadeDisconnected?.Show();
            Instance.StartCoroutine(Instance.HideAfterDelay(Instance.alphaFadeDisconnected));
        }       
    }

    /// <summary>
    /// FindAction looks the action up by name or id. A negative index or unknown action logs a
    /// warning and returns "Invalid Input"; otherwise the new override path is returned.
    /// </summary>
    public string RemapAction(string remapIdentifier, int bindingIndex, string inputKey)
    {
        var action = playerInput.actions.FindAction(remapIdentifier);
        if (action != null)
        {
            if (bindingIndex >= 0)
            {
                // Direkt als Override speichern
                action.ApplyBindingOverride(bindingIndex, inputKey);
                Debug.Log($"Action {remapIdentifier} remapped to {inputKey}");

                return action.bindings[bindingIndex].overridePath; // Gibt den geänderten Wert zurück
            }
            else
            {
                Debug.LogWarning($"No valid binding found for action {remapIdentifier}");
            }
        }
        else
        {
            Debug.LogWarning($"Action {remapIdentifier} not found!");
        }

        return "Invalid Input";
    }

    // Gibt die Bindings einer Action zurück
    public ReadOnlyArray<InputBinding> GetBinding(string remapIdentifier)
    {
        var action = playerInput.actions.FindAction(remapIdentifier);
        // An unknown action gives a default, empty ReadOnlyArray instead of null.
        return action?.bindings ?? default; // Direkt über den Actions-Manager auf die Bindings zugreifen
    }

    // Setzt das Binding für eine Action zurück
    public void ResetBinding(string remapIdentifier, int bindingIndex)
    {
        var action = playerInput.actions.FindAction(remapIdentifier);
        if (action != null)
        {
            // Only the override at bindingIndex is removed; unlike ResetBindings, no PlayerPrefs
            // key is deleted here.
            action.RemoveBindingOverride(bindingIndex);
        }
    }

    // Setzt alle Bindings in der InputActionMap zurück
    public void ResetBindings()
    {
        foreach (InputAction action in playerInput.actions)
        {
            action.RemoveAllBindingOverrides();
            // Deletes one saved key per binding, e.g. BINDING_Jump_0 and BINDING_Jump_1 for an
            // action named Jump with two bindings.
            for (int i = 0; i < action.bindings.Count; i++)
                PlayerPrefs.DeleteKey($"BINDING_{action.name}_{i}");
        }
    }

    public void IsGamePadConnected()
    {
        HasGamepad = Gamepad.current != null || Joystick.current != null; // Aktualisiert HasGamepad
    }

    private IEnumerator HideAfterDelay(AlphaFade fade)
    {
        // Each Show starts its own coroutine, so two changes within two seconds schedule two
        // hides.
        yield return new WaitForSeconds(2f);
        fade?.Hide();
    }


    public string GetInputText(string inputKey)
    {
        var action = playerInput.actions.FindAction(inputKey);
        string returnString = "";
        if (action != null)
        {
            // returnString is overwritten on each match, so the last matching binding wins.
            foreach (var binding in action.bindings)
            {
                string effectivePath = binding.effectivePath;

                // With no controller, keyboard bindings are used. With a gamepad, gamepad bindings
                // are used. With only a joystick, bindings naming neither Gamepad nor Keyboard are
                // used.
                if (Gamepad.current == null && Joystick.current == null) // Fallback für Tastatur/Maus
                    {
                    if (effectivePath.Contains("Keyboard"))
                    {
                        // The search starts at index 1 to skip the leading slash, so
                        // "<Keyboard>/space" finds the slash at 10 and yields "space".
                        int controlIndex = effectivePath.IndexOf("/", 1);
                        returnString = controlIndex >= 0 ? effectivePath.Substring(controlIndex + 1) : effectivePath;
                    }
                }
                else if (Gamepad.current != null) // Gamepad-Unterstützung
                {
                    if (effectivePath.Contains("Gamepad"))
                    {
                        int controlIndex = effectivePath.IndexOf("/", 1);
                        returnString = controlIndex >= 0 ? effectivePath.Substring(controlIndex + 1) : effectivePath;
                    }
                }
                else if (Joystick.current != null) // Joystick-Unterstützung
                {
                    if (!effectivePath.Contains("Gamepad") && !effectivePath.Contains("Keyboard"))
                    {
                        int controlIndex = effectivePath.IndexOf("/", 1);
                        returnString = controlIndex >= 0 ? effectivePath.Substring(controlIndex + 1) : effectivePath;
                    }
                }
            }
        }
        else
        {
            Debug.LogWarning($"Action {inputKey} not found!");
        }
        // With no matching binding or an unknown action this returns " []".
        return " [" + returnString + "]";
    }
}
