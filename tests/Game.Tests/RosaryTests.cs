/*
 * Starts the host's rosary prayer scene with the static RosarySettings written first, then drives
 * it frame by frame. It checks the viewer's reset, slow reset and physics toggle on the bead
 * rigidbodies, and a prayer entry that names a missing bead. It also checks a full Latin prayer,
 * traced through the host's log lines. In the second test the prayer resource is overridden before
 * LoadPrayerScene runs.
 */
using System.Linq;
using Sollevik.MasterScene;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static RosarySettings;

namespace Game.Tests
{
    public class RosaryTests : EngineTest
    {
        // The host's prayer scene started on its own after the main menu's choice, once its master has changed to it.
        static RosaryPrayingController LoadPrayerScene(RosaryMode mode, PrayerObject rosary, bool latin = false)
        {
            (PrayingMode, PrayingObject, PrayerName, IsLatin) = (mode, rosary, "Rosenkranz", latin);
            Host.Scenes.Register();
            SceneManager.LoadScene(Host.Scenes.RosaryPrayer);
            // The controller is looked up only after the master scene manager reports the prayer
            // scene as current.
            RunUntil(() => MasterScene_Manager._CurrentScene == Host.Scenes.RosaryPrayer);
            return Object.FindObjectOfType<RosaryPrayingController>();
        }

        // Frames of game time, also after the host's flow has asked to quit.
        static void Run(float seconds)
        {
            // Steps of Frame until their sum reaches seconds, so a run covers the time in whole
            // frames.
            for (float t = 0; t < seconds; t += Frame) EngineLoop.Step(Frame);
        }

        [Fact]
        public void The_viewers_reset_pushes_the_beads_back_and_snaps_them_the_slow_reset_pulls_them_and_the_physics_toggle_switches_their_dragging()
        {
            var rosary = LoadPrayerScene(RosaryMode.Viewer, PrayerObject.SevenPainsRosary).ActivePrayerObject;
            var beads = rosary.RosaryElements.Select(bead => bead.RigidBody).ToArray();
            var start = beads.Select(bead => (bead.position, bead.rotation)).ToArray();
            // The farthest a bead is off its start pose: its distance plus its angle in degrees.
            float Off() => beads.Select((bead, i) => Vector3.Distance(bead.position, start[i].position) + Quaternion.Angle(bead.rotation, start[i].rotation)).Max();
            void Push()
            {
                foreach (var bead in beads)
                    (bead.position, bead.rotation, bead.velocity) = (bead.position + new Vector3(1, 2, 0), Quaternion.Euler(0, 0, 120) * bead.rotation, Vector3.up);
            }

            Push();
            // Each bead is moved (1, 2, 0), about 2.24 units, and turned 120°, so pushed comes to
            // about 122.2.
            float pushed = Off();
            GameObject.Find("Reset").GetComponent<Button>().onClick.Invoke(); // told to both rosaries; the hidden one ignores it
            Run(0.4f);
            // At 0.4 seconds the reset is still under way: off by more than 0.01 but by less than
            // half the push, about 61.
            Assert.InRange(Off(), 0.01f, pushed / 2);
            Run(1f);
            // After 1.4 seconds in all, the beads must be snapped back within a thousandth and at
            // rest.
            Assert.True(Off() < 1e-3f);
            Assert.All(beads, bead => Assert.Equal((Vector3.zero, Vector3.zero), (bead.velocity, bead.angularVelocity)));

            Push();
            rosary.SlowReset = true;
            Run(6f);
            // The slow reset only has to get within a third of the push in six seconds.
            Assert.True(Off() < pushed / 3);

            var toggle = GameObject.Find("Physics").GetComponent<Toggle>();
            var drags = rosary.GetComponentsInChildren<Physics_ObjectDrag>();
            toggle.isOn = false;
            // The toggle takes effect without a frame being stepped, on every drag component under
            // the rosary.
            Assert.All(drags, drag => Assert.False(drag.enabled));
            toggle.isOn = true;
            Assert.All(drags, drag => Assert.True(drag.enabled));
            Assert.DoesNotContain(Log, l => l.type == LogType.Error || l.type == LogType.Exception);
        }

        [Fact]
        public void A_prayer_entry_whose_bead_the_rosary_lacks_keeps_the_camera_and_the_prayer_goes_on()
        {
            var prayer = JsonUtility.FromJson<RosaryPrayerSequence>(Resources.Load<TextAsset>("Rosenkranz").text);
            // Index 999 names no bead. Registering the edited text under Rosenkranz makes the
            // scene load this sequence.
            prayer.Entries[1].ComponentFocusIndex = 999;
            EngineLoop.RegisterResource("Rosenkranz", new TextAsset(JsonUtility.ToJson(prayer)));
            LoadPrayerScene(RosaryMode.Prayer, PrayerObject.StandardRosary);
            // The prayer gets up to 60 seconds to reach the menu despite the bad entry.
            RunUntil(() => MasterScene_Manager._CurrentScene == Host.Scenes.RosaryMenu, 60);
            Assert.Equal(Host.Scenes.RosaryMenu, MasterScene_Manager._CurrentScene);
        }

        [Fact]
        public void A_prayer_focuses_each_entrys_bead_turns_its_pages_and_ends_in_the_main_menu_and_the_viewer_shows_only_its_panel()
        {
            LoadPrayerScene(RosaryMode.Prayer, PrayerObject.StandardRosary, latin: true);
            RunUntil(() => MasterScene_Manager._CurrentScene == Host.Scenes.RosaryMenu, 60);
            var entries = JsonUtility.FromJson<RosaryPrayerSequence>(Resources.Load<TextAsset>("Rosenkranz_Latein").text).Entries;
            var host = Log.Select(l => l.text).Where(text => text.StartsWith("[host]")).ToList();
            // Each entry in the Latin variant's order, the camera on the bead of its index; its button text or the Latin default.
            Assert.Equal(entries.Select(entry => $"[host] {entry.PrayingTitle}: the camera on bead {entry.ComponentFocusIndex}"),
                host.Where(text => text.Contains("camera")).Select(text => text.Remove(text.IndexOf(" ("))));
            Assert.Equal(new[] { "Orationem continuare", "Orationem continuare", "Orationem continuare", "Orationem continuare", "Orationem continuare", "Amen", "Gebet beenden" },
                host.Where(text => text.Contains("pressing")).Select(text => text.Split('"')[1]));
            Assert.Contains("[host]   turning to page 2/2: Symbolum Apostolorum", host);
            // The prayer scene is unloaded once the menu is current.
            Assert.False(SceneManager.GetSceneByName(Host.Scenes.RosaryPrayer).isLoaded);

            EngineLoop.Reset();
            // After the reset, the viewer is loaded the same way as in the first test.
            var viewer = LoadPrayerScene(RosaryMode.Viewer, PrayerObject.SevenPainsRosary);
            Run(1f);
            // Viewer panel shown, prayer panel hidden, only the seven-pains rosary visible, and
            // the title empty.
            Assert.Equal((true, false, false, true, ""), (viewer.ViewerPanel.gameObject.activeSelf, viewer.PrayerPanel.gameObject.activeSelf,
                viewer.StandardRosary.gameObject.activeSelf, viewer.SevenPainsRosary.gameObject.activeSelf, viewer.TitleText.text));
            Assert.DoesNotContain(Log, l => l.type == LogType.Error || l.type == LogType.Exception);
        }
    }
}
