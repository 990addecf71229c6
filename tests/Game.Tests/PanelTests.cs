/*
 * Checks MasterUIManager's static calls to show, hide, hide all and query visibility against two
 * keyed panels that fade in and out, and checks that an unknown key only logs an error. Each test
 * loads a fresh UI scene with both panels under the manager.
 */
using Essentials.UI.UIElements;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PanelTests : EngineTest
    {
        /// <summary>
        /// Makes one panel: an AlphaFade under the manager that starts disabled, plus a
        /// MasterUIElement that links the key to that fader. Its CanvasGroup is returned so alpha
        /// and activity can be checked.
        /// </summary>
        static CanvasGroup Panel(MasterUIManager manager, string key)
        {
            var fader = Add<AlphaFade>(key, manager.transform, typeof(RectTransform));
            fader.StartDisabled = true;
            var element = fader.gameObject.AddComponent<MasterUIElement>();
            element.Key = key;
            element.fader = fader;
            return fader.GetComponent<CanvasGroup>();
        }

        static (CanvasGroup leave, CanvasGroup inventory) LoadPanels()
        {
            CanvasGroup leave = null, inventory = null;
            // The panels are created inside the load callback so that they belong to the UI scene.
            LoadScene("UI", () =>
            {
                var manager = Add<MasterUIManager>("MasterUI", null, typeof(RectTransform));
                leave = Panel(manager, "LeaveScreen");
                inventory = Panel(manager, "Inventory");
            });
            return (leave, inventory);
        }

        /// <summary>
        /// A panel counts as shown only when it is active and fully faded in, so a panel still
        /// fading does not count.
        /// </summary>
        static bool Shown(CanvasGroup panel) => panel.gameObject.activeSelf && panel.alpha >= 1f;

        [Fact]
        public void Panels_show_and_hide_by_key_and_hide_all_hides_every_panel()
        {
            var (leave, inventory) = LoadPanels();
            Assert.False(MasterUIManager.IsVisible("LeaveScreen"));

            MasterUIManager.ShowUIElement("LeaveScreen");
            MasterUIManager.ShowUIElement("Inventory");
            // One second lets both fades finish.
            EngineLoop.Run(1f);
            Assert.True(Shown(leave) && Shown(inventory));
            Assert.True(MasterUIManager.IsVisible("LeaveScreen"));

            MasterUIManager.HideUIElement("LeaveScreen");
            EngineLoop.Run(1f);
            Assert.False(leave.gameObject.activeSelf);
            // Hiding both deactivates the panel and leaves its alpha at 0.
            Assert.Equal(0f, leave.alpha);
            Assert.False(MasterUIManager.IsVisible("LeaveScreen"));
            // Hiding one key leaves the other panel as it was.
            Assert.True(Shown(inventory));

            MasterUIManager.ShowUIElement("LeaveScreen");
            EngineLoop.Run(1f);
            MasterUIManager.HideAllUIElements();
            EngineLoop.Run(1f);
            Assert.False(leave.gameObject.activeSelf || inventory.gameObject.activeSelf);
            Assert.False(MasterUIManager.IsVisible("Inventory"));
        }

        [Fact]
        public void An_unknown_key_logs_its_error_and_changes_no_panel()
        {
            var (leave, inventory) = LoadPanels();

            MasterUIManager.ShowUIElement("Shop");
            MasterUIManager.HideUIElement("Shop");
            Assert.False(MasterUIManager.IsVisible("Shop"));
            EngineLoop.Run(1f);

            // Show, Hide and IsVisible each log the same error once, three times in all.
            Assert.Equal(3, Log.FindAll(l => l.type == LogType.Error && l.text == "UI Element with Shop does not exist!").Count);
            Assert.False(leave.gameObject.activeSelf || inventory.gameObject.activeSelf);
        }
    }
}
