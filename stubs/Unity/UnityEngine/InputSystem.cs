// Stand-in for the Unity engine (not Unity's code): the Input System package's actions, bindings and devices as state the host or a test sets, written from Unity's documented behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        static readonly List<InputDevice> devices = new List<InputDevice>();

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        // Plugging and unplugging devices (Unity has the same two calls): the host or a test does the device's part with them.
        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice
        {
            var device = (TDevice)Activator.CreateInstance(typeof(TDevice), true);
            device.displayName = name ?? typeof(TDevice).Name;
            // Unity makes device names unique with a number: "Gamepad", "Gamepad1" ...; control paths start with it.
            device.name = device.displayName;
            for (int i = 1; devices.Any(d => d.name == device.name); i++) device.name = device.displayName + i;
            devices.Add(device);
            device.OnAdded();
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (!devices.Remove(device)) return;
            device.OnRemoved();
            onDeviceChange?.Invoke(device, InputDeviceChange.Removed);
        }

        // For EngineLoop.Reset: unplugs every device without raising events, and clears the legacy Input's state and Cinemachine's input hook.
        internal static void Reset()
        {
            foreach (var device in devices.ToList()) device.OnRemoved();
            devices.Clear();
            Input.Reset();
            Cinemachine.CinemachineCore.Reset();
        }
    }

    public enum InputDeviceChange { Added = 0, Removed = 1 }

    public class InputDevice
    {
        InputControl[] controls = Array.Empty<InputControl>();

        public string displayName { get; internal set; }
        internal string name;

        public ReadOnlyArray<InputControl> allControls => new ReadOnlyArray<InputControl>(controls);

        // A control by its path below the device ("space", "leftButton", "dpad/up"), case-insensitive as in Unity.
        public InputControl this[string path] =>
            controls.FirstOrDefault(c => string.Equals(c.name, path, StringComparison.OrdinalIgnoreCase))
            ?? throw new KeyNotFoundException($"Cannot find control '{path}' as child of '{name}'");

        internal TControl[] AddControls<TControl>(params string[] names) where TControl : InputControl
        {
            var added = names.Select(n => (TControl)Activator.CreateInstance(typeof(TControl), true)).ToArray();
            for (int i = 0; i < added.Length; i++) { added[i].name = names[i]; added[i].device = this; }
            controls = controls.Concat(added).ToArray();
            return added;
        }

        internal virtual void OnAdded() { }
        internal virtual void OnRemoved() { }
        internal virtual void OnButtonChanged() { }
    }

    // A control of a device; the stand-in's controls other than buttons hold no value.
    public class InputControl
    {
        internal string name;
        internal InputDevice device;

        internal InputControl() { }

        public string path => "/" + device.name + "/" + name;
    }

    // The last device of a kind added is current; removing it leaves none current, as in Unity.
    public class Keyboard : InputDevice
    {
        public static Keyboard current { get; private set; }

        readonly KeyControl[] keys;

        public AnyKeyControl anyKey { get; }
        public ReadOnlyArray<KeyControl> allKeys => new ReadOnlyArray<KeyControl>(keys);

        internal Keyboard()
        {
            anyKey = AddControls<AnyKeyControl>("anyKey")[0];
            keys = AddControls<KeyControl>(new[] { "space", "enter", "tab", "backquote", "quote", "semicolon", "comma", "period",
                    "slash", "backslash", "leftBracket", "rightBracket", "minus", "equals" }
                .Concat(Enumerable.Range('a', 26).Select(c => ((char)c).ToString()))
                .Concat(new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "leftShift", "rightShift", "leftAlt", "rightAlt",
                    "leftCtrl", "rightCtrl", "leftMeta", "rightMeta", "contextMenu", "escape", "leftArrow", "rightArrow", "upArrow",
                    "downArrow", "backspace", "pageDown", "pageUp", "home", "end", "insert", "delete", "capsLock", "numLock",
                    "printScreen", "scrollLock", "pause", "numpadEnter", "numpadDivide", "numpadMultiply", "numpadPlus",
                    "numpadMinus", "numpadPeriod", "numpadEquals" })
                .Concat(Enumerable.Range(0, 10).Select(i => "numpad" + i))
                .Concat(Enumerable.Range(1, 12).Select(i => "f" + i)).ToArray());
        }

        // anyKey is pressed while any key is held.
        internal override void OnButtonChanged() => anyKey.Set(keys.Any(k => k.held) ? 1f : 0f);

        internal override void OnAdded() => current = this;
        internal override void OnRemoved() { if (current == this) current = null; }
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; private set; }

        internal Mouse()
        {
            AddControls<InputControl>("position", "delta", "scroll");
            AddControls<ButtonControl>("leftButton", "rightButton", "middleButton", "forwardButton", "backButton");
        }

        internal override void OnAdded() => current = this;
        internal override void OnRemoved() { if (current == this) current = null; }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current { get; private set; }

        internal Gamepad()
        {
            AddControls<InputControl>("dpad", "leftStick", "rightStick");
            AddControls<ButtonControl>("dpad/up", "dpad/down", "dpad/left", "dpad/right", "buttonSouth", "buttonEast", "buttonWest",
                "buttonNorth", "leftShoulder", "rightShoulder", "leftTrigger", "rightTrigger", "start", "select", "leftStickPress", "rightStickPress");
        }

        internal override void OnAdded() => current = this;
        internal override void OnRemoved() { if (current == this) current = null; }
    }

    public class Joystick : InputDevice
    {
        public static Joystick current { get; private set; }

        internal Joystick()
        {
            AddControls<InputControl>("stick");
            AddControls<ButtonControl>("trigger");
        }

        internal override void OnAdded() => current = this;
        internal override void OnRemoved() { if (current == this) current = null; }
    }

    public struct InputBinding
    {
        public InputBinding(string path) { this.path = path; overridePath = null; }

        public string path { get; set; }
        public string overridePath { get; set; }
        public string effectivePath => overridePath ?? path;
    }

    public sealed class InputAction
    {
        const float PressPoint = 0.5f; // Unity's default press point for buttons
        internal InputBinding[] bindingArray;
        object value, shownValue;
        int changeFrame = int.MinValue, pressFrame = int.MinValue;

        internal InputAction(string name, string[] bindings)
        {
            this.name = name;
            bindingArray = bindings.Select(p => new InputBinding(p)).ToArray();
        }

        public string name { get; }
        public bool enabled { get; private set; }
        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(bindingArray);

        internal void Enable() => enabled = true;
        internal void Disable() => enabled = false;

        // A value set between frames shows from the next frame that EngineLoop.Step runs, as Unity processes queued input at the start of a frame.
        object Current => Time.frameCount >= changeFrame ? value : shownValue;

        public TValue ReadValue<TValue>() where TValue : struct
        {
            var current = enabled ? Current : null;
            if (current == null) return default;
            if (current is TValue v) return v;
            throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from action '{name}' (value is '{current.GetType().Name}')");
        }

        public bool IsPressed() => enabled && Magnitude(Current) >= PressPoint;
        public bool WasPressedThisFrame() => enabled && pressFrame == Time.frameCount;

        // --- The stand-in's own API (not Unity's): the host or a test sets the action's state, as a device bound to it would. ---
        public void Press() => SetValue(1f);
        public void Release() => SetValue(0f);

        public void SetValue<TValue>(TValue newValue) where TValue : struct
        {
            shownValue = Current;
            bool wasPressed = Magnitude(value) >= PressPoint;
            value = newValue;
            changeFrame = Time.frameCount + 1;
            if (!wasPressed && Magnitude(value) >= PressPoint) pressFrame = changeFrame;
        }

        static float Magnitude(object v) => v switch
        {
            float f => Mathf.Abs(f),
            bool b => b ? 1f : 0f,
            int i => Mathf.Abs(i),
            double d => (float)Math.Abs(d),
            Vector2 v2 => v2.magnitude,
            Vector3 v3 => v3.magnitude,
            null => 0f,
            _ => 1f,
        };
    }

    public sealed class InputActionMap
    {
        internal readonly List<InputAction> actions = new List<InputAction>();

        internal InputActionMap(string name) { this.name = name; }

        public string name { get; }

        // --- The stand-in's own API (not Unity's): the host or a test builds the map in code. ---
        public InputAction AddAction(string name, params string[] bindingPaths)
        {
            var action = new InputAction(name, bindingPaths);
            actions.Add(action);
            return action;
        }
    }

    public class InputActionAsset : ScriptableObject, IEnumerable<InputAction>
    {
        internal readonly List<InputActionMap> maps = new List<InputActionMap>();

        public InputAction this[string actionNameOrId] =>
            FindAction(actionNameOrId) ?? throw new KeyNotFoundException($"Cannot find action '{actionNameOrId}' in '{name}'");

        // A name, or "map/name"; case-insensitive as in Unity.
        public InputAction FindAction(string actionNameOrId)
        {
            int slash = actionNameOrId.IndexOf('/');
            string mapName = slash >= 0 ? actionNameOrId.Substring(0, slash) : null;
            string actionName = slash >= 0 ? actionNameOrId.Substring(slash + 1) : actionNameOrId;
            return maps.Where(m => mapName == null || string.Equals(m.name, mapName, StringComparison.OrdinalIgnoreCase))
                .SelectMany(m => m.actions).FirstOrDefault(a => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator<InputAction> GetEnumerator() => maps.SelectMany(m => m.actions).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal void SetEnabled(bool on) { foreach (var action in this) if (on) action.Enable(); else action.Disable(); }

        // --- The stand-in's own API (not Unity's): the host or a test builds the asset in code. ---
        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name);
            maps.Add(map);
            return map;
        }
    }

    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            CheckIndex(action, bindingIndex);
            action.bindingArray[bindingIndex].overridePath = path;
        }

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex)
        {
            CheckIndex(action, bindingIndex);
            action.bindingArray[bindingIndex].overridePath = null;
        }

        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            for (int i = 0; i < action.bindingArray.Length; i++) action.bindingArray[i].overridePath = null;
        }

        static void CheckIndex(InputAction action, int bindingIndex)
        {
            if (bindingIndex < 0 || bindingIndex >= action.bindingArray.Length)
                throw new ArgumentOutOfRangeException(nameof(bindingIndex), $"Binding index {bindingIndex} is out of range for action '{action.name}' with {action.bindingArray.Length} bindings");
        }
    }

    // Enables the actions of its asset while it is enabled (the stand-in enables every map; Unity enables the default map).
    public class PlayerInput : MonoBehaviour
    {
        [SerializeField] internal InputActionAsset m_Actions;

        public InputActionAsset actions
        {
            get => m_Actions;
            set
            {
                if (m_Actions == value) return;
                if (isActiveAndEnabled) m_Actions?.SetEnabled(false);
                m_Actions = value;
                if (isActiveAndEnabled) m_Actions?.SetEnabled(true);
            }
        }

        void OnEnable() => m_Actions?.SetEnabled(true);
        void OnDisable() => m_Actions?.SetEnabled(false);
    }
}

namespace UnityEngine.InputSystem.Controls
{
    // A press set between frames shows from the next frame that EngineLoop.Step runs; wasPressedThisFrame is true in that frame.
    // Device controls do not drive the stand-in's actions, which hold their own state.
    public class ButtonControl : InputControl
    {
        const float PressPoint = 0.5f; // Unity's default press point for buttons
        float value;
        int pressFrame = int.MinValue;

        internal ButtonControl() { }

        internal bool held => value >= PressPoint;

        public bool wasPressedThisFrame => pressFrame == Time.frameCount;

        // --- The stand-in's own API (not Unity's): the host or a test presses and releases the control, as the device would. ---
        public void Press() => Set(1f);
        public void Release() => Set(0f);

        internal void Set(float newValue)
        {
            bool wasHeld = held;
            value = newValue;
            if (!wasHeld && held) pressFrame = Time.frameCount + 1;
            if (wasHeld != held && !(this is AnyKeyControl)) device.OnButtonChanged();
        }
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl() { }
    }

    public class AnyKeyControl : ButtonControl
    {
        internal AnyKeyControl() { }
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    public readonly struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] array;

        public ReadOnlyArray(TValue[] array) { this.array = array; }

        public int Count => array?.Length ?? 0;
        public TValue this[int index] => array != null ? array[index] : throw new ArgumentOutOfRangeException(nameof(index));

        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(array ?? Array.Empty<TValue>())).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
