// Stand-in for the Unity engine (not Unity's code): the legacy Input class as a device state the host or a test sets, written from Unity's documented behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27, Space = 32, C = 99, E = 101, G = 103, P = 112, Q = 113 }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    // Keys, mouse buttons and the Input Manager's axes and buttons by name. A state set between frames shows from the
    // next frame that EngineLoop.Step runs (as Unity reads the devices at the start of a frame); the Down and Up calls are true
    // only in that frame. An axis or button that was never set reads 0 / false (Unity throws for axes missing from its
    // Input Manager settings, which the stand-in does not have). Axes hold the value set until it is set again.
    public static class Input
    {
        sealed class Slot
        {
            float value, shown;
            int changeFrame = int.MinValue, pressFrame = int.MinValue, releaseFrame = int.MinValue;

            public float Value => Time.frameCount >= changeFrame ? value : shown;
            public bool Down => pressFrame == Time.frameCount;
            public bool Up => releaseFrame == Time.frameCount;

            public void Set(float newValue)
            {
                shown = Value;
                if (value == 0f && newValue != 0f) pressFrame = Time.frameCount + 1;
                if (value != 0f && newValue == 0f) releaseFrame = Time.frameCount + 1;
                value = newValue;
                changeFrame = Time.frameCount + 1;
            }
        }

        // Keyed by KeyCode, by mouse button number (int) or by axis/button name (string).
        static readonly Dictionary<object, Slot> slots = new Dictionary<object, Slot>();
        static Touch[] touchValue = Array.Empty<Touch>(), touchShown = Array.Empty<Touch>();
        static int touchFrame = int.MinValue;

        static Slot Get(object key) => slots.TryGetValue(key, out var slot) ? slot : null;
        static void Set(object key, float value)
        {
            if (!slots.TryGetValue(key, out var slot)) slots[key] = slot = new Slot();
            slot.Set(value);
        }

        static Touch[] CurrentTouches => Time.frameCount >= touchFrame ? touchValue : touchShown;

        public static int touchCount => CurrentTouches.Length;
        public static Touch[] touches => (Touch[])CurrentTouches.Clone();

        public static Touch GetTouch(int index)
        {
            var current = CurrentTouches;
            if (index < 0 || index >= current.Length) throw new ArgumentException("Index out of bounds.");
            return current[index];
        }

        public static bool GetKey(KeyCode key) => (Get(key)?.Value ?? 0f) != 0f;
        public static bool GetKeyDown(KeyCode key) => Get(key)?.Down ?? false;
        public static bool GetMouseButton(int button) => (Get(button)?.Value ?? 0f) != 0f;
        public static bool GetMouseButtonDown(int button) => Get(button)?.Down ?? false;
        public static bool GetMouseButtonUp(int button) => Get(button)?.Up ?? false;
        public static Vector3 mousePosition { get; private set; }
        public static float GetAxis(string axisName) => Get(axisName)?.Value ?? 0f;
        public static bool GetButtonDown(string buttonName) => Get(buttonName)?.Down ?? false;
        public static bool GetButton(string buttonName) => (Get(buttonName)?.Value ?? 0f) != 0f;

        // --- The stand-in's own API (not Unity's): the host or a test does the devices' part. ---
        public static void SetKey(KeyCode key, bool down) => Set(key, down ? 1f : 0f);
        public static void SetMouseButton(int button, bool down) => Set(button, down ? 1f : 0f);
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void SetButton(string buttonName, bool down) => Set(buttonName, down ? 1f : 0f);
        public static void SetAxis(string axisName, float value) => Set(axisName, value);

        public static void SetTouches(params Touch[] newTouches)
        {
            touchShown = CurrentTouches;
            touchValue = (Touch[])(newTouches ?? Array.Empty<Touch>()).Clone();
            touchFrame = Time.frameCount + 1;
        }

        // For EngineLoop.Reset (through InputSystem.Reset): no key, button, axis or touch is active.
        internal static void Reset()
        {
            slots.Clear();
            mousePosition = Vector3.zero;
            touchValue = touchShown = Array.Empty<Touch>();
            touchFrame = int.MinValue;
        }
    }
}
