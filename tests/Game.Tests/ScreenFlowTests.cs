/*
 * Checks the UI screen flow: the splash's timing before the main menu, the mute settings reaching
 * the audio mixer, and the rule that a UIRoot shows one screen at a time. The first test runs the
 * real master scene and timestamps the splash's show and hide events with Time.time. The second
 * builds a small menu scene by hand and drives UIRoot.Screen directly.
 */
using System.Linq;
using Essentials.UI.Screens;
using Essentials.UI.UIElements;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ScreenFlowTests : EngineTest
    {
        [Fact]
        public void Splash_fades_in_hides_itself_after_its_duration_then_the_main_menu_shows()
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Master);
            // One frame lets the master scene's objects exist before they are looked up.
            EngineLoop.Step(Frame);
            var root = Object.FindObjectOfType<UIRoot>();
            var splash = Object.FindObjectOfType<SplashScreen>();
            var menu = root.Screens.OfType<MainMenuScreen>().Single();
            float shownAt = -1, hiddenAt = -1;
            splash.OnShow += () => shownAt = Time.time;
            splash.OnHide += () => hiddenAt = Time.time;

            // At the start the splash is active but almost transparent, so it begins by fading in.
            Assert.True(splash.gameObject.activeSelf && splash.GetComponent<CanvasGroup>().alpha < 0.1f);
            Assert.False(menu.gameObject.activeSelf);
            // The pause panel starts inactive and transparent, and no LeaveScreen object exists
            // yet.
            var pausePanel = Object.FindObjectOfType<PauseMenu>().GetComponentInChildren<AlphaFade>(true);
            Assert.False(pausePanel.gameObject.activeSelf);
            Assert.Equal(0f, pausePanel.GetComponent<CanvasGroup>().alpha);
            Assert.Null(GameObject.Find("LeaveScreen"));

            // Waits up to six seconds for the main menu to be active and fully opaque.
            RunUntil(() => menu.gameObject.activeSelf && menu.GetComponent<CanvasGroup>().alpha >= 1f, 6f);

            // OnShow must fire about half a second in. The hide must follow after splash.Duration
            // plus 0.1 plus another 0.45 to 0.55 seconds, so a Duration of 2 needs a gap between
            // 2.55 and 2.65 seconds.
            Assert.InRange(shownAt, 0.45f, 0.55f);
            Assert.InRange(hiddenAt - shownAt, splash.Duration + 0.1f + 0.45f, splash.Duration + 0.1f + 0.55f);
            Assert.False(splash.gameObject.activeSelf);
            Assert.Equal(UIScreenType.MainMenu, root.Screen);

            // A frame passes before and after the click, so the button can be found and the
            // settings menu can open.
            EngineLoop.Step(Frame);
            GameObject.Find("SettingsButton").GetComponent<Button>().onClick.Invoke();
            EngineLoop.Step(Frame);
            var audio = SystemMenu.Instance.audiosettings;
            // Both mute toggles are switched on in one assignment.
            audio.MuteMusicToggle.isOn = audio.MuteSoundToggle.isOn = true;
            audio.Mixer.GetFloat("ToggleMusic", out float music);
            audio.Mixer.GetFloat("ToggleSound", out float sound);
            // Both mixer parameters must read -80, and ToggleSound must be stored as 1 in
            // PlayerPrefs.
            Assert.Equal((-80f, -80f, 1), (music, sound, PlayerPrefs.GetInt("ToggleSound")));
        }

        [Fact]
        public void Screens_show_one_at_a_time_and_the_close_button_returns_to_the_main_menu()
        {
            UIRoot root = null;
            CloseAbleScreen settings = null;
            LoadScene("Menus", () =>
            {
                // The screens are children of the UIRoot's canvas, each with a CanvasGroup whose
                // alpha carries the fades.
                root = Add<UIRoot>("Canvas", null, typeof(RectTransform));
                Add<MainMenuScreen>("MainMenu", root.transform, typeof(CanvasGroup)).ScreenType = UIScreenType.MainMenu;
                settings = Add<CloseAbleScreen>("Settings", root.transform, typeof(CanvasGroup));
                settings.ScreenType = UIScreenType.Settings;
                settings.MainMenu = Add<Button>("Back", settings.transform);
            });
            var menu = root.Screens.OfType<MainMenuScreen>().Single();

            // Screen must still read Settings once the fade finishes, because the second
            // assignment was dropped.
            root.Screen = UIScreenType.Settings;
            root.Screen = UIScreenType.MainMenu; // ignored while the settings fade in
            // After the settings reach full alpha, one more frame passes before checking that the
            // main menu was turned off.
            RunUntil(() => settings.GetComponent<CanvasGroup>().alpha >= 1f);
            EngineLoop.Step(Frame);
            Assert.False(menu.gameObject.activeSelf);
            Assert.Equal(UIScreenType.Settings, root.Screen);
            root.Screen = UIScreenType.Settings; // already shown: no fade in to wait for

            // The Back button is the settings screen's MainMenu button. Clicking it must fade the
            // settings out and bring the main menu back.
            settings.MainMenu.onClick.Invoke();
            RunUntil(() => !settings.gameObject.activeSelf);

            Assert.True(menu.gameObject.activeSelf);
            Assert.Equal(UIScreenType.MainMenu, root.Screen);
            // The hidden settings screen is left at alpha 0.
            Assert.Equal(0f, settings.GetComponent<CanvasGroup>().alpha);
        }
    }
}
