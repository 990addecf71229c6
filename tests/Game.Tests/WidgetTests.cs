/*
 * Drives UI widget components with synthetic pointer events and engine frame steps, then checks
 * what they show. The widgets covered are object and text-colour swaps on buttons and toggles, a
 * radial dial, a stepping spinner, a rect that copies another rect, and cursor changes on hover.
 * Each test builds its objects inside a LoadScene callback and keeps references in captured
 * locals. It then calls handlers directly through ExecuteEvents instead of relying on raycasts.
 * Small Shown helpers turn the active objects into short strings, so one assertion covers the
 * whole visual state.
 */
using Essentials.UI.UIElements;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class WidgetTests : EngineTest
    {
        /// <summary>
        /// One shared left-button event serves every helper that only reads it. Nothing ever
        /// modifies it, so reusing it carries no state from one call to the next.
        /// </summary>
        static readonly PointerEventData LeftClick = new PointerEventData(null) { button = PointerEventData.InputButton.Left };

        /// <summary>
        /// ExecuteEvents.Execute invokes the handler on the given GameObject only and does not
        /// search its parents, so the component under test must sit on the object passed in.
        /// </summary>
        static void Enter(Component target) => ExecuteEvents.Execute<IPointerEnterHandler>(target.gameObject, LeftClick, (h, d) => h.OnPointerEnter((PointerEventData)d));
        static void Exit(Component target) => ExecuteEvents.Execute<IPointerExitHandler>(target.gameObject, LeftClick, (h, d) => h.OnPointerExit((PointerEventData)d));
        static void Down(Component target) => ExecuteEvents.Execute<IPointerDownHandler>(target.gameObject, LeftClick, (h, d) => h.OnPointerDown((PointerEventData)d));
        static void Click(Component target) => ExecuteEvents.Execute<IPointerClickHandler>(target.gameObject, LeftClick, (h, d) => h.OnPointerClick((PointerEventData)d));

        /// <summary>
        /// Builds its own event instead of reusing LeftClick because it fills the hovered list.
        /// When stillOver is true the target is listed as still under the pointer, so a handler can
        /// tell a release over the widget from one outside it. Adding to the shared event would
        /// leave the target listed for every later call.
        /// </summary>
        static void Up(Component target, bool stillOver)
        {
            var up = new PointerEventData(null) { button = PointerEventData.InputButton.Left };
            if (stillOver) up.hovered.Add(target.gameObject);
            ExecuteEvents.Execute<IPointerUpHandler>(target.gameObject, up, (h, d) => h.OnPointerUp((PointerEventData)d));
        }

        /// <summary>
        /// Creates a UI child with a RectTransform. Passing false to SetParent keeps its local
        /// values, so it takes the parent's space as it is.
        /// </summary>
        static GameObject Child(Component parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        [Fact]
        public void Button_object_swap_shows_the_normal_hover_press_and_disabled_objects_as_the_pointer_and_interactable_say()
        {
            // Declared outside and filled in by the LoadScene callback so the assertions that
            // follow can reach the created objects.
            Button button = null;
            GameObject normal = null, hover = null, press = null, disabled = null;
            LoadScene("Buttons", () =>
            {
                button = Add<Button>("Play", null, typeof(RectTransform));
                var swap = button.gameObject.AddComponent<ButtonObjectSwap>();
                swap.ActiveWhenNormal.Add(normal = Child(button, "Normal"));
                swap.ActiveOnHover.Add(hover = Child(button, "Glow"));
                swap.ActiveOnPress.Add(press = Child(button, "Pressed"));
                swap.ActiveWhenDisabled.Add(disabled = Child(button, "Greyed"));
            });
            // Concatenates one letter per active object in fixed N, H, P, D order; for example,
            // normal plus glow active gives "NH".
            string Shown() => (normal.activeSelf ? "N" : "") + (hover.activeSelf ? "H" : "") + (press.activeSelf ? "P" : "") + (disabled.activeSelf ? "D" : "");

            Assert.Equal("N", Shown());
            Enter(button);
            Assert.Equal("NH", Shown());
            // Pressing replaces the hover object with the press object while the normal object
            // stays on.
            Down(button);
            Assert.Equal("NP", Shown());
            Up(button, stillOver: true);
            Assert.Equal("NH", Shown());
            // Released away from the button, with an empty hovered list, the press look is
            // expected to remain until the pointer exits.
            Down(button);
            Up(button, stillOver: false);
            Assert.Equal("NP", Shown());
            Exit(button);
            Assert.Equal("N", Shown());

            // Interactable is changed and one frame is stepped before the check; the expected "D"
            // means the disabled object replaces all others, including the normal one.
            button.interactable = false;
            EngineLoop.Step(Frame);
            Assert.Equal("D", Shown());
            // While disabled, neither pointer enter nor press may bring back the hover or press
            // objects.
            Enter(button);
            Down(button);
            Assert.Equal("D", Shown());
            button.interactable = true;
            EngineLoop.Step(Frame);
            Assert.Equal("N", Shown());
        }

        [Fact]
        public void Button_text_colour_swap_colours_both_texts_by_pointer_state_and_greys_a_disabled_button()
        {
            Button button = null;
            Text label = null;
            TextMeshProUGUI tmpLabel = null;
            LoadScene("Buttons", () =>
            {
                button = Add<Button>("Play", null, typeof(RectTransform));
                // The swap sits on a child of the button and receives the events itself. The grey
                // expected after button.interactable = false shows that it follows the parent
                // Button's state.
                var swap = Child(button, "Caption").AddComponent<ButtonTextColorSwap>();
                swap.ActiveWhenNormal = Color.white;
                swap.ActiveOnHover = Color.yellow;
                swap.ActiveOnPress = Color.red;
                swap.ActiveWhenDisabled = Color.grey;
                // Two targets are coloured together: a legacy Text on the caption and a
                // TextMeshProUGUI on a grandchild.
                swap.AffectedText = label = swap.gameObject.AddComponent<Text>();
                swap.AffectedTMPText = tmpLabel = Child(swap, "Shadow").AddComponent<TextMeshProUGUI>();
            });
            var caption = button.GetComponentInChildren<ButtonTextColorSwap>();

            Assert.Equal(Color.white, label.color);
            Enter(caption);
            Assert.Equal(Color.yellow, label.color);
            Down(caption);
            Assert.Equal(Color.red, label.color);
            Up(caption, stillOver: true);
            Assert.Equal(Color.yellow, label.color);
            Exit(caption);
            Assert.Equal(Color.white, label.color);
            // Only label is tracked step by step; the TMP text is compared once and is expected to
            // end on the same colour.
            Assert.Equal(label.color, tmpLabel.color);

            // No frame is stepped here, unlike in the object swap test: the grey is expected on
            // the very next pointer event.
            button.interactable = false;
            Enter(caption);
            Assert.Equal(Color.grey, label.color);
            Down(caption);
            Exit(caption);
            Assert.Equal(Color.grey, label.color);
            Assert.Equal(Color.grey, tmpLabel.color);
        }

        [Fact]
        public void Toggle_swaps_follow_its_value_and_its_disabled_state()
        {
            Toggle toggle = null;
            GameObject off = null, on = null, disabled = null;
            Text label = null;
            LoadScene("Toggles", () =>
            {
                // Adding the object swap is expected to leave a Toggle on the same object, since
                // the test fetches one with GetComponent and never adds it.
                var objects = Add<ToggleObjectSwap>("Music", null, typeof(RectTransform));
                objects.ActiveWhenOff.Add(off = Child(objects, "Off"));
                objects.ActiveWhenOn.Add(on = Child(objects, "On"));
                objects.ActiveWhenDisabled.Add(disabled = Child(objects, "Locked"));
                var colours = objects.gameObject.AddComponent<ToggleTextColorSwap>();
                colours.ActiveWhenOff = Color.grey;
                colours.ActiveWhenOn = Color.green;
                colours.ActiveWhenDisabled = Color.black;
                colours.AffectedText = label = Child(objects, "Label").AddComponent<Text>();
                toggle = objects.GetComponent<Toggle>();
            });
            string Shown() => (off.activeSelf ? "Off" : "") + (on.activeSelf ? "On" : "") + (disabled.activeSelf ? "Locked" : "");

            Assert.Equal(("Off", Color.grey), (Shown(), label.color));
            // The click goes through the Toggle's own pointer-click handler, which flips isOn and
            // raises its value-changed event that the effects react to.
            Click(toggle);
            Assert.Equal(("On", Color.green), (Shown(), label.color));
            // Without BehaveLikeButton the on state holds for the full second; compare the
            // button-like test, where it reverts after about half a second.
            EngineLoop.Run(1f);
            Assert.True(toggle.isOn);
            Assert.Equal(("On", Color.green), (Shown(), label.color));
            Click(toggle);
            Assert.Equal(("Off", Color.grey), (Shown(), label.color));

            // Changing interactable alone is not relied on to refresh the effects, so every
            // IToggleEffect on the object is updated by hand.
            toggle.interactable = false;
            foreach (var effect in toggle.GetComponents<IToggleEffect>()) effect.UpdateToggleState();
            Assert.Equal("Locked", Shown());
            // Turning the toggle on while disabled must keep the locked object and the disabled
            // colour instead of the on look.
            toggle.isOn = true;
            Assert.Equal(("Locked", Color.black), (Shown(), label.color));
        }

        [Fact]
        public void A_toggle_that_behaves_like_a_button_shows_on_for_half_a_second_and_snaps_back()
        {
            Toggle toggle = null;
            GameObject off = null, on = null;
            TextMeshProUGUI label = null;
            LoadScene("Toggles", () =>
            {
                var objects = Add<ToggleObjectSwap>("Reroll", null, typeof(RectTransform));
                // BehaveLikeButton is set on each effect separately, because each one keeps its
                // own flag.
                objects.BehaveLikeButton = true;
                objects.ActiveWhenOff.Add(off = Child(objects, "Idle"));
                objects.ActiveWhenOn.Add(on = Child(objects, "Flash"));
                var colours = objects.gameObject.AddComponent<ToggleTextColorSwap>();
                colours.BehaveLikeButton = true;
                colours.ActiveWhenOff = Color.white;
                colours.ActiveWhenOn = Color.cyan;
                colours.AffectedTMPText = label = Child(objects, "Label").AddComponent<TextMeshProUGUI>();
                toggle = objects.GetComponent<Toggle>();
            });
            string Shown() => (off.activeSelf ? "Off" : "") + (on.activeSelf ? "On" : "");

            // The click flashes the on look, but isOn is expected to stay false, so the toggle
            // itself never latches.
            Click(toggle);
            Assert.False(toggle.isOn);
            Assert.Equal(("On", Color.cyan), (Shown(), label.color));
            // The flash is still shown at 0.45 s and gone by 0.55 s, which places the snap-back
            // near 0.5 s.
            EngineLoop.Run(0.45f);
            Assert.Equal(("On", Color.cyan), (Shown(), label.color));
            EngineLoop.Run(0.1f);
            Assert.Equal(("Off", Color.white), (Shown(), label.color));

            // A second click flashes again, showing the effect repeats on every click and is not a
            // one-off.
            Click(toggle);
            Assert.Equal("On", Shown());
            EngineLoop.Run(0.6f);
            Assert.Equal("Off", Shown());
        }

        [Fact]
        public void Dragging_the_radial_slider_turns_the_knob_to_the_pointer_angle_within_its_limits()
        {
            RadialSlider slider = null;
            LoadScene("Dial", () =>
            {
                slider = Add<RadialSlider>("Dial", null, typeof(RectTransform));
                // The knob's world position (100, 100) is the centre from which pointer angles are
                // measured.
                slider.rotatingObject = Child(slider, "Knob").transform;
                slider.rotatingObject.position = new Vector3(100, 100, 0);
                slider.angle_min = 0;
                slider.angle_max = 225;
            });
            // Sends one drag event at a screen position, checks that the knob's rotation about z
            // matches the reported angle within 0.01 degrees, and returns that angle.
            float DragTo(float x, float y)
            {
                slider.OnDrag(new PointerEventData(null) { position = new Vector2(x, y) });
                Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, slider.angle), slider.rotatingObject.rotation) < 0.01f);
                return slider.angle;
            }

            // With the pointer straight above the centre, the offset is (0, 100), and atan2(100,
            // 0) gives 90 degrees.
            Assert.Equal(90f, DragTo(100, 200), 3);
            // The offset (-100, -50) gives atan2 = -153.435, which wraps to 206.565, inside the 0
            // to 225 range.
            Assert.Equal(206.565f, DragTo(0, 50), 3);
            // The offset (-50, -100) wraps to 243.435, past 225. The expected 225 is the nearer
            // limit: 18.4 degrees away, against 116.6 to 360.
            Assert.Equal(225f, DragTo(50, 0), 3);
            // The offset (50, -100) wraps to 296.565. That is 63.4 degrees from 360 but 71.6 from
            // 225, so the expected 0 is again the nearer limit.
            Assert.Equal(0f, DragTo(150, 0), 3);
        }

        [Fact]
        public void The_fixed_degree_spinner_steps_its_rotation_once_every_FrameSkip_fixed_steps()
        {
            FixedDegreeRotation spinner = null;
            LoadScene("Loading", () =>
            {
                spinner = Add<FixedDegreeRotation>("Spinner", null, typeof(RectTransform));
                spinner.DegreeIncrement = 30;
                spinner.Axis = new Vector3(0, 0, 1);
            });
            // Angles are rounded to remove float noise from eulerAngles. The expected list holds
            // each angle for five fixed steps: 0 through step 5, 30 from step 6, and 90 at step
            // 16, so DegreeIncrement is applied once per five steps.
            var angles = new System.Collections.Generic.List<float>();
            for (int i = 0; i < 16; i++)
            {
                EngineLoop.Step(Time.fixedDeltaTime);
                angles.Add(Mathf.Round(spinner.transform.eulerAngles.z));
            }

            Assert.Equal(new float[] { 0, 0, 0, 0, 0, 30, 30, 30, 30, 30, 60, 60, 60, 60, 60, 90 }, angles);
        }

        [Fact]
        public void A_rect_matched_with_another_follows_its_position_and_size()
        {
            RectTransform target = null, frame = null;
            LoadScene("Highlight", () =>
            {
                // The parent here is a bare 800 by 600 RectTransform with no Canvas component.
                var canvas = new GameObject("Canvas", typeof(RectTransform)).GetComponent<RectTransform>();
                canvas.sizeDelta = new Vector2(800, 600);
                target = Child(canvas, "Slot").GetComponent<RectTransform>();
                target.sizeDelta = new Vector2(120, 80);
                target.position = new Vector3(40, -30, 0);
                var match = Add<MatchRectWithRect>("Frame", canvas);
                match.TargetToMatch = target;
                frame = match.GetComponent<RectTransform>();
                // The frame's anchors are stretched over the whole parent, so the expected 120 by
                // 80 must come from the matcher and not from the anchors.
                frame.anchorMin = Vector2.zero;
                frame.anchorMax = Vector2.one;
            });

            // Checked straight after loading, with no extra frame, so the match is expected to
            // have been applied already.
            Assert.Equal(new Vector3(40, -30, 0), frame.position);
            Assert.Equal(new Vector2(120, 80), frame.rect.size);

            target.position = new Vector3(-200, 100, 0);
            target.sizeDelta = new Vector2(60, 200);
            // After the target moves and resizes, one frame step is enough for the frame to follow
            // both changes.
            EngineLoop.Step(Frame);
            Assert.Equal(new Vector3(-200, 100, 0), frame.position);
            Assert.Equal(new Vector2(60, 200), frame.rect.size);
        }

        [Fact]
        public void Hovering_a_button_shows_the_hover_cursor_and_leaving_it_restores_the_normal_cursor_and_clears_the_selection()
        {
            // The texture sizes differ so the expected hotspots show the rule: 64 by 48 gives (32,
            // 24) and 32 by 32 gives (16, 16), the centre of each texture.
            var normal = new Texture2D(32, 32);
            var hover = new Texture2D(64, 48);
            EventSystem events = null;
            Button button = null;
            LoadScene("Menu", () =>
            {
                events = Add<EventSystem>("EventSystem");
                var cursors = Add<CursorManager>("Cursors");
                cursors._NormalCursor = normal;
                cursors._HoverCursor = hover;
                button = Add<Button>("Play", null, typeof(RectTransform));
                button.gameObject.AddComponent<CursorChange>();
            });
            // The normal cursor is expected as soon as the scene has loaded, before any hover.
            Assert.Same(normal, Cursor.currentTexture);
            // Selecting the button first lets the test check that entering keeps the selection and
            // that leaving clears it.
            events.SetSelectedGameObject(button.gameObject);

            Enter(button);
            Assert.Same(hover, Cursor.currentTexture);
            Assert.Equal(new Vector2(32, 24), Cursor.currentHotspot);
            Assert.Same(button.gameObject, events.currentSelectedGameObject);

            Exit(button);
            Assert.Same(normal, Cursor.currentTexture);
            Assert.Equal(new Vector2(16, 16), Cursor.currentHotspot);
            Assert.Null(events.currentSelectedGameObject);

            // Deactivating the button while it is hovered, with no exit event, is also expected to
            // restore the normal cursor.
            Enter(button);
            button.gameObject.SetActive(false);
            Assert.Same(normal, Cursor.currentTexture);
        }

        [Fact]
        public void Without_a_cursor_manager_the_hover_cursor_leaves_the_cursor_and_the_selection_alone()
        {
            EventSystem events = null;
            Button button = null;
            LoadScene("Menu", () =>
            {
                events = Add<EventSystem>("EventSystem");
                button = Add<Button>("Play", null, typeof(RectTransform));
                button.gameObject.AddComponent<CursorChange>();
            });
            events.SetSelectedGameObject(button.gameObject);

            Enter(button);
            Exit(button);
            button.gameObject.SetActive(false);

            // With no cursor manager, no texture is ever set, the selection survives the exit, and
            // no error or exception is logged.
            Assert.Null(Cursor.currentTexture);
            Assert.Same(button.gameObject, events.currentSelectedGameObject);
            Assert.DoesNotContain(Log, l => l.type == LogType.Exception || l.type == LogType.Error);
        }
    }
}
