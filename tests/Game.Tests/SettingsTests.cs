/*
 * Checks that SystemGraphics applies the choices made in its dropdowns and toggles to the engine,
 * stores them and restores them on a new start. It also checks that SystemMenu starts hidden and
 * shows one tab at a time. LoadGraphics builds a Settings scene holding a SystemGraphics and its
 * four controls. EngineLoop.Reset followed by LoadGraphics stands for the next start, and the
 * tests show that stored preferences and the screen mode survive it. After a resolution is
 * applied, the resolution dropdown lists that mode first.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests : EngineTest
    {
        /// <summary>
        /// Reassigned on every LoadGraphics call, so it always refers to the latest loaded
        /// instance.
        /// </summary>
        SystemGraphics graphics;

        void LoadGraphics()
        {
            LoadScene("Settings", () =>
            {
                graphics = Add<SystemGraphics>("Graphics", null, typeof(RectTransform));
                graphics.AntiAliasingOption = Add<TMP_Dropdown>("AntiAliasing", graphics.transform, typeof(RectTransform));
                graphics.ResolutionOption = Add<TMP_Dropdown>("Resolution", graphics.transform, typeof(RectTransform));
                graphics.FullscreenOption = Add<Toggle>("Fullscreen", graphics.transform, typeof(RectTransform));
                graphics.LimitFPSToggle = Add<Toggle>("LimitFPS", graphics.transform, typeof(RectTransform));
            });
        }

        [Fact]
        public void Chosen_graphics_settings_apply_are_stored_and_come_back_on_the_next_start()
        {
            LoadGraphics();
            // Changing the values triggers the settings at once, so the asserts that follow need
            // no frame step; option 4 gives 8 samples.
            graphics.AntiAliasingOption.value = 4;
            graphics.ResolutionOption.value = 4;
            graphics.FullscreenOption.isOn = false;
            graphics.LimitFPSToggle.isOn = true;

            Assert.Equal(8, QualitySettings.antiAliasing);
            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal(60, Application.targetFrameRate);
            // After applying, the chosen mode becomes the first entry and the dropdown points at
            // index 0.
            Assert.Equal("1280x720 60Hz", graphics.ResolutionOption.options[0].text);
            Assert.Equal(0, graphics.ResolutionOption.value);
            Assert.Contains(Log, l => l.text == "FPS Limited to 60");
            Assert.Contains(Log, l => l.text == "Fullscreen Disabled");

            // A reset followed by a new load must bring back every stored choice, both in the
            // engine and in the controls.
            EngineLoop.Reset();
            LoadGraphics();

            Assert.Equal(8, QualitySettings.antiAliasing);
            Assert.Equal(4, graphics.AntiAliasingOption.value);
            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal("1280x720 60Hz", graphics.ResolutionOption.options[0].text);
            Assert.False(graphics.FullscreenOption.isOn);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.True(graphics.LimitFPSToggle.isOn);

            // The stored index, Screen.resolutions.Length + 1, lies beyond this display's list,
            // yet the other stored settings must still come back.
            PlayerPrefs.SetInt("GraphicsSetting_Resolution", Screen.resolutions.Length + 1); // saved on a display with more modes
            PlayerPrefs.Save();
            EngineLoop.Reset();
            LoadGraphics();
            Assert.True(graphics.LimitFPSToggle.isOn && !graphics.FullscreenOption.isOn);
        }

        [Fact]
        public void Without_stored_settings_the_screen_stays_as_it_is_and_its_modes_follow_the_current_one()
        {
            Screen.fullScreen = false;
            LoadGraphics();

            var options = graphics.ResolutionOption.options.Select(o => o.text).ToList();
            // Without stored settings the first entry is the current mode with no refresh rate,
            // followed by the display's modes, so the count is the mode count plus one.
            Assert.Equal(new[] { "1920x1080", "640x480 60Hz", "800x600 60Hz" }, options.Take(3));
            Assert.Equal(Screen.resolutions.Length + 1, options.Count);
            Assert.Equal((1920, 1080, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.False(graphics.FullscreenOption.isOn);
            // A targetFrameRate of -1 means no frame limit, and the log must say so.
            Assert.Equal(-1, Application.targetFrameRate);
            Assert.Contains(Log, l => l.text == "FPS Limit removed");
        }

        [Fact]
        public void Each_anti_aliasing_option_sets_the_sample_count_its_label_names()
        {
            LoadGraphics();
            // Pairs of option index and sample count: option 2 gives 2 and option 3 gives 4,
            // alongside option 4 giving 8 in the test above.
            foreach (var (option, samples) in new[] { (2, 2), (3, 4) })
            {
                graphics.AntiAliasingOption.value = option;
                Assert.Equal(samples, QualitySettings.antiAliasing);
                // The log line is built from the option's label, so the label can be matched
                // against the sample count applied.
                Assert.Equal("Anti-Aliasing changed to: " + graphics.AntiAliasingOption.options[option].text, Log.Last().text);
            }
        }

        [Fact]
        public void The_settings_menu_starts_closed_and_shows_only_the_chosen_tab()
        {
            SystemMenu menu = null;
            LoadScene("Settings", () =>
            {
                menu = Add<SystemMenu>("SystemMenu", null, typeof(RectTransform));
                menu.Menues = new[] { "Audio", "Graphics", "Controls" }.Select(tab => new GameObject(tab, typeof(RectTransform))).ToArray();
                foreach (var tab in menu.Menues) tab.transform.SetParent(menu.transform, false);
            });
            // Loading must set the static Instance and leave the menu object inactive.
            Assert.Same(menu, SystemMenu.Instance);
            Assert.False(menu.gameObject.activeSelf);

            menu.gameObject.SetActive(true);
            // ToggleMenues(i) leaves only tab i active, whatever was shown before.
            menu.ToggleMenues(1);
            Assert.Equal(new[] { false, true, false }, menu.Menues.Select(tab => tab.activeSelf));
            menu.ToggleMenues(2);
            Assert.Equal(new[] { false, false, true }, menu.Menues.Select(tab => tab.activeSelf));
        }
    }
}
