/*
 * Tests InputManagement and the SystemControlls remapping screen against an action asset built in
 * code. BuildInput makes a Player map whose Attack and Menu actions have keyboard, gamepad and,
 * for Attack, joystick bindings, plus an InputManagement with two popups for connecting and
 * disconnecting. BuildControls builds the remapping UI for Attack from a binding template, setting
 * the template's private text fields by reflection. LoadControls builds both in one scene. The
 * tests cover connecting and removing devices, the key text shown for an action, duplicate
 * managers, rebinds stored in PlayerPrefs under BINDING_ plus the action and binding index,
 * resets, and controls that open before the manager exists.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Essentials.UI.UIElements;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class InputTests : EngineTest
    {
        /// <summary>
        /// These fields are rebuilt on every scene load, so they always point at the current
        /// scene's objects.
        /// </summary>
        InputManagement input;
        InputActionAsset actions;
        SystemControlls controls;
        InputRemappingElement attack;

        void BuildInput()
        {
            actions = ScriptableObject.CreateInstance<InputActionAsset>();
            var map = actions.AddActionMap("Player");
            // Binding index 0 is the keyboard, 1 the gamepad and 2 the joystick. EffectivePath and
            // the stored BINDING_ keys use these indexes.
            map.AddAction("Attack", "<Keyboard>/space", "<Gamepad>/buttonSouth", "<Joystick>/trigger");
            map.AddAction("Menu", "<Keyboard>/escape", "<Gamepad>/start");
            input = Add<InputManagement>("InputManagement", null, typeof(PlayerInput));
            input.GetComponent<PlayerInput>().actions = actions;
            input.alphaFadeConnected = Add<AlphaFade>("ControllerConnected", null, typeof(RectTransform));
            input.alphaFadeDisconnected = Add<AlphaFade>("ControllerDisconnected", null, typeof(RectTransform));
            // Both popups start hidden, so seeing one active means a device event showed it.
            input.alphaFadeConnected.StartDisabled = input.alphaFadeDisconnected.StartDisabled = true;
        }

        void BuildControls()
        {
            controls = Add<SystemControlls>("Controls", null, typeof(RectTransform));
            controls.ResetRemappings = Add<Button>("ResetAll", controls.transform, typeof(RectTransform));
            attack = Add<InputRemappingElement>("Attack", controls.transform, typeof(RectTransform));
            attack.RemapIdentifier = "Attack";
            // The element's own transform holds the generated binding buttons, which Bindings
            // reads back.
            attack.RemapButtonContainer = attack.transform;
            attack.RemoveBindingButton = Add<Button>("Reset", attack.transform, typeof(RectTransform));
            var template = attack.RemapTemplate = Add<InputRemappingBinding>("Binding", attack.transform, typeof(RectTransform));
            template.RemapButton = template.gameObject.AddComponent<Button>();
            // Both text fields are private, so reflection is the only way to set them from here.
            SetField(template, "RemapButtonControl", Add<TextMeshProUGUI>("Device", template.transform, typeof(RectTransform)));
            SetField(template, "RemapButtonText", Add<TextMeshProUGUI>("Control", template.transform, typeof(RectTransform)));
            controls.remappingElements.Add(attack);
        }

        void LoadControls() => LoadScene("Controls", () => { BuildInput(); BuildControls(); });

        static void SetField(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>
        /// GetComponentsInChildren skips inactive children by default, so a hidden template is not
        /// counted.
        /// </summary>
        InputRemappingBinding[] Bindings() => attack.RemapButtonContainer.GetComponentsInChildren<InputRemappingBinding>();

        /// <summary>
        /// Finds the two texts by child name, which the template gave its children in
        /// BuildControls.
        /// </summary>
        static (string device, string control) Shown(InputRemappingBinding binding) =>
            (binding.transform.Find("Device").GetComponent<TextMeshProUGUI>().text, binding.transform.Find("Control").GetComponent<TextMeshProUGUI>().text);

        /// <summary>
        /// A frame after the press and after the release lets the input system see both edges.
        /// </summary>
        static void Press(ButtonControl button)
        {
            button.Press();
            EngineLoop.Step(Frame);
            button.Release();
            EngineLoop.Step(Frame);
        }

        /// <summary>
        /// effectivePath shows an override if there is one and the stock path if not.
        /// </summary>
        string EffectivePath(int binding) => actions["Attack"].bindings[binding].effectivePath;

        [Fact]
        public void Plugging_a_controller_in_and_out_shows_each_popup_for_two_seconds_and_switches_the_shown_keys()
        {
            InputSystem.AddDevice<Keyboard>();
            LoadScene("Input", BuildInput);
            // With only a keyboard, the text shows the keyboard binding's control name in
            // brackets.
            Assert.Equal(" [space]", input.GetInputText("Attack"));

            var pad = InputSystem.AddDevice<Gamepad>("Wireless Controller");
            // Adding the pad fires the device-change handling at once: a log line, the gamepad
            // flag and the gamepad binding's text.
            Assert.Contains(Log, l => l.text == "Controller connected: Wireless Controller");
            Assert.True(input.HasGamepad);
            Assert.Equal(" [buttonSouth]", input.GetInputText("Attack"));
            // At 1.9 seconds the connected popup is still fully visible, and by 3.0 seconds it is
            // gone.
            EngineLoop.Run(1.9f);
            Assert.True(input.alphaFadeConnected.gameObject.activeSelf);
            Assert.Equal(1f, input.alphaFadeConnected.GetComponent<CanvasGroup>().alpha, 2);
            EngineLoop.Run(1.1f);
            Assert.False(input.alphaFadeConnected.gameObject.activeSelf);

            // Removing the device reverses all of it and shows the disconnected popup, which is
            // also gone within three seconds.
            InputSystem.RemoveDevice(pad);
            Assert.Contains(Log, l => l.text == "Controller disconnected: Wireless Controller");
            Assert.False(input.HasGamepad);
            Assert.Equal(" [space]", input.GetInputText("Attack"));
            Assert.True(input.alphaFadeDisconnected.gameObject.activeSelf);
            EngineLoop.Run(3f);
            Assert.False(input.alphaFadeDisconnected.gameObject.activeSelf);
        }

        [Fact]
        public void A_controller_there_before_the_start_counts_after_a_second_and_the_check_shows_its_popup()
        {
            // A joystick counts as a controller, and it is added before the scene loads.
            InputSystem.AddDevice<Joystick>("Flight Stick");
            LoadScene("Input", BuildInput);
            // The device found at startup only counts after about a second: the flag is false at
            // 0.9 seconds and true at 1.1.
            EngineLoop.Run(0.9f);
            Assert.False(input.HasGamepad);
            EngineLoop.Run(0.2f);
            Assert.True(input.HasGamepad);
            Assert.Equal(" [trigger]", input.GetInputText("Attack"));

            // The static check shows the connected popup for a controller that is already there,
            // and leaves the disconnected one hidden.
            InputManagement.CheckControllerConnection();
            Assert.True(input.alphaFadeConnected.gameObject.activeSelf);
            Assert.False(input.alphaFadeDisconnected.gameObject.activeSelf);
        }

        [Fact]
        public void A_second_InputManagement_removes_itself_and_unknown_actions_or_bindings_only_warn()
        {
            // The duplicate is built in the same scene and is gone once the scene has loaded.
            LoadScene("Input", () => { BuildInput(); Add<InputManagement>("Duplicate", null, typeof(PlayerInput)); });
            Assert.Null(GameObject.Find("Duplicate"));
            Assert.Same(input, InputManagement.Instance);
            InputSystem.AddDevice<Gamepad>();
            // A single connection log line shows that only the remaining instance reacts to
            // devices.
            Assert.Single(Log, l => l.text.StartsWith("Controller connected"));

            // An unknown action gives empty brackets and no bindings instead of throwing.
            Assert.Equal(" []", input.GetInputText("Dash"));
            Assert.Empty(input.GetBinding("Dash"));
            Assert.Equal("Invalid Input", input.RemapAction("Dash", 0, "<Keyboard>/f"));
            // An index of -1 is rejected with its own warning, and the Attack binding keeps its
            // stock path.
            Assert.Equal("Invalid Input", input.RemapAction("Attack", -1, "<Keyboard>/f"));
            Assert.Equal(new[] { "Action Dash not found!", "Action Dash not found!", "No valid binding found for action Attack" },
                Log.Where(l => l.type == LogType.Warning).Select(l => l.text));
            Assert.Equal("<Keyboard>/space", EffectivePath(0));
        }

        [Fact]
        public void A_rebind_waits_for_the_next_key_applies_and_stores_it_and_the_next_start_loads_it()
        {
            var keyboard = InputSystem.AddDevice<Keyboard>();
            LoadControls();
            var buttons = Bindings();
            // One binding button per binding of Attack, all three.
            Assert.Equal(3, buttons.Length);
            // The device and control names are shown as display names, so buttonSouth appears as
            // "A".
            Assert.Equal(("KEYBOARD", "Space"), Shown(buttons[0]));
            Assert.Equal(("GAMEPAD", "A"), Shown(buttons[1]));

            buttons[0].RemapButton.onClick.Invoke();
            // After a second the clicked button waits for input and shows the prompt.
            EngineLoop.Run(1f);
            Assert.Equal("Press any key...", Shown(buttons[0]).control);
            Press((KeyControl)keyboard["e"]);

            // A rebind stores the path the input system reports, in "/Keyboard/e" form rather than
            // the "<Keyboard>/..." form of the stock bindings.
            Assert.Equal("/Keyboard/e", EffectivePath(0));
            Assert.Equal("/Keyboard/e", PlayerPrefs.GetString("BINDING_Attack_0"));
            Assert.Contains(Log, l => l.text == "Action Attack remapped to /Keyboard/e");

            // Resetting the engine loop keeps PlayerPrefs, so the reloaded controls apply the
            // stored key to binding 0 and leave binding 1 stock.
            EngineLoop.Reset();
            InputSystem.AddDevice<Keyboard>();
            LoadControls();
            Assert.Equal("/Keyboard/e", EffectivePath(0));
            Assert.Equal("<Gamepad>/buttonSouth", EffectivePath(1));
        }

        [Fact]
        public void A_rebound_key_shows_its_device_and_name_as_the_stock_bindings_do()
        {
            var keyboard = InputSystem.AddDevice<Keyboard>();
            LoadControls();
            Bindings()[0].RemapButton.onClick.Invoke();
            Press((KeyControl)keyboard["e"]);

            Assert.Equal(("KEYBOARD", "E"), Shown(Bindings()[0]));
            // The manager's key text follows the override as well.
            Assert.Equal(" [e]", input.GetInputText("Attack"));
        }

        [Fact]
        public void Gamepad_buttons_rebind_too_and_the_reset_buttons_bring_back_the_stock_bindings_and_forget_the_stored_ones()
        {
            // A stored binding written before the load is applied as the scene starts.
            PlayerPrefs.SetString("BINDING_Attack_0", "<Keyboard>/f");
            var keyboard = InputSystem.AddDevice<Keyboard>();
            var pad = InputSystem.AddDevice<Gamepad>();
            LoadControls();
            Assert.Equal("<Keyboard>/f", EffectivePath(0));
            Assert.Equal(("KEYBOARD", "F"), Shown(Bindings()[0]));

            // Without a remap click, a key press changes nothing.
            Press((KeyControl)keyboard["g"]);
            Assert.Equal("<Keyboard>/f", EffectivePath(0));

            // The element's reset button restores the stock path for binding 0 and deletes its
            // stored key.
            attack.RemoveBindingButton.onClick.Invoke();
            Assert.Equal("<Keyboard>/space", EffectivePath(0));
            Assert.False(PlayerPrefs.HasKey("BINDING_Attack_0"));
            Assert.Equal(("KEYBOARD", "Space"), Shown(Bindings()[0]));

            Bindings()[1].RemapButton.onClick.Invoke();
            Press((ButtonControl)pad["buttonNorth"]);
            // Gamepad rebinds are stored under their binding index, 1 here.
            Assert.Equal("/Gamepad/buttonNorth", EffectivePath(1));
            Assert.True(PlayerPrefs.HasKey("BINDING_Attack_1"));

            // The reset-all button does the same for every binding of the element.
            controls.ResetRemappings.onClick.Invoke();
            Assert.Equal("<Gamepad>/buttonSouth", EffectivePath(1));
            Assert.False(PlayerPrefs.HasKey("BINDING_Attack_1"));
            Assert.Equal(("GAMEPAD", "A"), Shown(Bindings()[1]));

            // Resetting all bindings at once forgets only the stored bindings.
            PlayerPrefs.SetFloat("Music", 30f);
            PlayerPrefs.SetString("BINDING_Menu_1", "/Gamepad/select");
            // ResetBindings deletes any stored BINDING_ key, including one for Menu that no UI
            // element shows.
            input.ResetBindings();
            Assert.False(PlayerPrefs.HasKey("BINDING_Menu_1"));
            // Other PlayerPrefs values survive the reset.
            Assert.Equal(30f, PlayerPrefs.GetFloat("Music"));
        }

        [Fact]
        public void Controls_opened_before_InputManagement_exists_load_their_bindings_on_the_main_thread_once_it_is_there()
        {
            PlayerPrefs.SetString("BINDING_Attack_0", "<Keyboard>/f");
            int mainThread = Environment.CurrentManagedThreadId, loadThread = 0;
            // The callback records which thread logged the remap message, so the test can prove
            // the load ran on the main thread.
            Application.LogCallback onLog = (text, trace, type) => { if (text.StartsWith("Action Attack remapped")) loadThread = Environment.CurrentManagedThreadId; };
            Application.logMessageReceived += onLog;
            LoadScene("Controls", BuildControls);
            EngineLoop.Step(Frame);
            // With no manager yet, no binding buttons have been made and the template is still
            // active.
            Assert.True(attack.RemapTemplate.gameObject.activeSelf);

            // The manager only appears now, after the controls scene is already running.
            BuildInput();
            var clock = Stopwatch.StartNew();
            // The loop steps frames and sleeps for up to three seconds of real time, so work
            // queued for the main thread gets a frame to run in.
            while (loadThread == 0 && clock.ElapsedMilliseconds < 3000)
            {
                EngineLoop.Step(Frame);
                Thread.Sleep(10);
            }
            Application.logMessageReceived -= onLog;
            Assert.Equal(mainThread, loadThread);
            // Once loaded, the three binding buttons exist and the stored key is applied.
            Assert.Equal(3, Bindings().Length);
            Assert.Equal("<Keyboard>/f", EffectivePath(0));
        }
    }
}
