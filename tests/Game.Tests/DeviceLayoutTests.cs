/*
 * Checks the mobile menu's device-type detection, screen switching and orientation and font
 * settings for phone and tablet screen sizes. Each test sets a simulated screen size and density,
 * then loads a menu scene through LoadMenu. It then reads which layout screen is active and what
 * the settings panel applied to Screen and to the caption. The settings take effect when the panel
 * becomes active, whether it is opened later or already open in the first scene.
 */
using System.Collections.Generic;
using System.Reflection;
using Essentials.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DeviceLayoutTests : EngineTest
    {
        /// <summary>
        /// Fields filled by LoadMenu's scene setup so each test can inspect the loaded menu.
        /// </summary>
        DeviceTypeDependent layout;
        GameObject portrait, landscape, phone, settings;
        Text caption;

        public DeviceLayoutTests()
        {
            // Resets the evaluator's private static device type before each test; xUnit builds a
            // new class instance per test, so a type found by an earlier test cannot carry over.
            typeof(DeviceTypeEvaluator).GetField("actualType", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, DeviceType.TABLET_43);
        }

        /// <summary>
        /// One orientation rule set per device class; a Tablet43 screen only allows landscape, and
        /// a Tablet169 screen allows every orientation.
        /// </summary>
        static readonly DeviceOrientationManifest PhoneManifest = new DeviceOrientationManifest { TargetOrientation = ScreenOrientation.Portrait, AllowPortraitUp = true };
        static readonly DeviceOrientationManifest Tablet43Manifest = new DeviceOrientationManifest { TargetOrientation = ScreenOrientation.LandscapeLeft, AllowLandscaleLeft = true, AllowLandscaleRight = true };
        static readonly DeviceOrientationManifest Tablet169Manifest = new DeviceOrientationManifest
        {
            TargetOrientation = ScreenOrientation.LandscapeRight, AllowPortraitUp = true, AllowPortraitDown = true, AllowLandscaleLeft = true, AllowLandscaleRight = true
        };

        // The menu of a mobile build: the evaluator, a layout with a screen per device and orientation, and a settings panel
        // that sets the orientation rules and the font size; the panel starts open or closed.
        void LoadMenu(string name, bool settingsOpen)
        {
            // The setup runs inside LoadScene so every object belongs to the named scene.
            LoadScene(name, () =>
            {
                Add<DeviceTypeEvaluator>("DeviceType");
                layout = Add<DeviceTypeDependent>("Layout", null, typeof(RectTransform));
                layout.Screen_Portrait = portrait = new GameObject("Portrait", typeof(RectTransform));
                layout.Screen_Landscape = landscape = new GameObject("Landscape", typeof(RectTransform));
                layout.Screen_Phone = phone = new GameObject("Phone", typeof(RectTransform));
                settings = new GameObject("Settings", typeof(RectTransform));
                settings.SetActive(settingsOpen);
                var orientation = settings.AddComponent<DeviceTypeOrientation>();
                orientation.Screen_Phone = PhoneManifest;
                orientation.Screen_Tablet_43 = Tablet43Manifest;
                orientation.Screen_Tablet_169 = Tablet169Manifest;
                var font = settings.AddComponent<ResponsiveFontSizeAdjuster>();
                // JsonUtility fills the adjuster's serialized font sizes by field name: 32 for
                // tablets, 20 for phones.
                JsonUtility.FromJsonOverwrite("{\"_tabletFontSize\":32,\"_mobileFontSize\":20}", font);
                caption = Add<Text>("Caption", settings.transform);
                ((List<Text>)typeof(ResponsiveFontSizeAdjuster).GetField("_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(font)).Add(caption);
            });
        }

        /// <summary>
        /// Joins the names of all active screens, so exactly one active screen yields its name,
        /// none yields an empty string, and two would run together.
        /// </summary>
        string Shown() => (portrait.activeSelf ? "Portrait" : "") + (landscape.activeSelf ? "Landscape" : "") + (phone.activeSelf ? "Phone" : "");

        [Fact]
        public void On_a_phone_the_phone_screen_shows_and_the_settings_lock_portrait_with_the_mobile_font_size()
        {
            // A tall 1080 by 2340 screen counts as a phone held upright.
            Screen.SetDevice(1080, 2340, 440);
            LoadMenu("Menu", settingsOpen: false);

            Assert.Equal(DeviceType.PHONE_PORTRAIT, DeviceTypeEvaluator.ActualType);
            Assert.Equal("Phone", Shown());

            // The orientation rules and font size only take effect once the panel is opened.
            settings.SetActive(true);
            Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
            Assert.True(Screen.autorotateToPortrait);
            Assert.False(Screen.autorotateToLandscapeLeft || Screen.autorotateToLandscapeRight || Screen.autorotateToPortraitUpsideDown);
            Assert.Equal(20, caption.fontSize);
        }

        [Fact]
        public void Tablets_are_told_apart_by_aspect_and_their_screen_follows_the_orientation()
        {
            // A 2048 by 1536 screen has a 4:3 aspect ratio and is held in landscape.
            Screen.SetDevice(2048, 1536, 264);
            LoadMenu("Menu43", settingsOpen: false);
            Assert.Equal(DeviceType.TABLET_43, DeviceTypeEvaluator.ActualType);
            Assert.Equal("Landscape", Shown());
            settings.SetActive(true);
            Assert.Equal((ScreenOrientation.LandscapeLeft, false), (Screen.orientation, Screen.autorotateToPortrait));

            // Turning the device upside down switches the layout to the portrait screen after one
            // frame.
            Screen.orientation = ScreenOrientation.PortraitUpsideDown;
            EngineLoop.Step(Frame);
            Assert.Equal("Portrait", Shown());

            // A 2560 by 1600 screen (16:10) still falls in the TABLET_169 class, which allows
            // portrait.
            Screen.SetDevice(2560, 1600, 300);
            LoadMenu("Menu169", settingsOpen: false);
            Assert.Equal(DeviceType.TABLET_169, DeviceTypeEvaluator.ActualType);
            settings.SetActive(true);
            Assert.Equal((ScreenOrientation.LandscapeRight, true), (Screen.orientation, Screen.autorotateToPortrait));

            Screen.SetDevice(1600, 2560, 300); // started held in portrait
            LoadMenu("Menu169Portrait", settingsOpen: false);
            Assert.Equal(DeviceType.TABLET_169, DeviceTypeEvaluator.ActualType);
        }

        /// <summary>
        /// Here the panel is already active when the scene loads, so its settings apply during the
        /// load rather than on opening.
        /// </summary>
        [Fact]
        public void Settings_open_in_the_first_scene_on_a_phone_get_the_phone_orientation_and_font_size()
        {
            Screen.SetDevice(1080, 2340, 440);
            LoadMenu("Menu", settingsOpen: true);

            Assert.Equal("Phone", Shown());
            Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
            Assert.False(Screen.autorotateToLandscapeLeft);
            Assert.Equal(20, caption.fontSize);
        }
    }
}
