/*
 * Drives the master scene's level change through the engine loop and checks its events, its cover
 * effects and which scenes are loaded afterwards. Each test first brings the host flow into the
 * first level with StartInFirstLevel, which also registers a Level_Gate scene to change to. The
 * main test hooks the manager's static events before calling _ChangeScene. It records the events'
 * order and each transition value, and checks every cover effect against that value inside the
 * progress handler. The other two tests load a second master scene over the running one, and ask
 * for a scene name that matches nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using Sollevik.MasterScene;
using Sollevik.MasterScene.WorldManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SceneChangeTests : EngineTest
    {
        // The host's start: master scene, splash, main menu, Play, first level.
        void StartInFirstLevel()
        {
            Scenes.Register();
            // Level_Gate is built by this callback when it loads: a WorldManager_Activator named
            // GateSwitch, with one object named Gate as its target and the key Open.
            EngineLoop.RegisterScene("Level_Gate", () =>
            {
                var gateSwitch = Add<WorldManager_Activator>("GateSwitch");
                gateSwitch.TargetObjects = new[] { new GameObject("Gate") };
                gateSwitch.RequiredKey = "Open";
            });
            SceneManager.LoadScene(Scenes.Master);
            // Waits until a manager instance exists and its current scene is the first level.
            RunUntil(() => MasterScene_Manager._Instance && MasterScene_Manager._CurrentScene == Scenes.FirstLevel);
            // Lets 1.5 more seconds of game time pass after arrival before the test acts.
            EngineLoop.Run(1.5f);
        }

        [Fact]
        public void Change_covers_swaps_the_level_and_uncovers_in_order()
        {
            StartInFirstLevel();
            // WorldState belongs to the first level, so finding it or not shows which level is
            // loaded.
            Assert.NotNull(GameObject.Find("WorldState"));
            var events = new List<string>();
            var progress = new List<float>();
            var fade = Object.FindObjectOfType<TransistionFade>(true).GetComponent<Image>();
            var spinner = Object.FindObjectOfType<TransistionRotate>(true).transform;
            var logo = Object.FindObjectOfType<TransistionScale>(true);
            var loading = Object.FindObjectOfType<TransistionAnimation>(true).gameObject;
            bool levelOneAtUnload = false, gateStartedAtLoad = false;

            MasterScene_Manager._onStartTransistioning += () => events.Add("start");
            // Records whether the first level's WorldState can still be found when unloading
            // begins.
            MasterScene_Manager._onBeginUnloadingLevel += () => { events.Add("unload"); levelOneAtUnload = GameObject.Find("WorldState"); };
            // Set to true only when no active Gate object can be found at the moment loading
            // finishes.
            MasterScene_Manager._onFinishedLoadingLevel += () => { events.Add("loaded"); gateStartedAtLoad = !GameObject.Find("Gate"); };
            MasterScene_Manager._onFinishTransistioning += () => events.Add("finish");
            MasterScene_Manager._onTransistioning += t =>
            {
                // Consecutive progress calls collapse into one "progress" entry, so the event list
                // shows phases rather than frame counts; every value still goes into progress.
                if (events.Last() != "progress") events.Add("progress");
                progress.Add(t);
                // Every effect must match the same value t: fade alpha t, a spin of 360*t degrees
                // about z, logo scale lerped from StartScale to EndScale, and the loading panel
                // active at y = -50 + 50*t. At t = 0.5 that is alpha 0.5, 180 degrees and y = -25.
                Assert.Equal(t, fade.color.a, 3);
                Assert.Equal(Quaternion.Euler(0, 0, 360 * t), spinner.rotation);
                Assert.Equal(Vector3.Lerp(logo.StartScale, logo.EndScale, t), logo.transform.localScale);
                Assert.True(loading.activeSelf);
                Assert.Equal(-50 + 50 * t, loading.transform.localPosition.y, 3);
            };

            MasterScene_Manager._Instance._ChangeScene(Scenes.Selector("Level_Gate"));
            RunUntil(() => events.LastOrDefault() == "finish");

            // The cover rises, the old level unloads, the new one finishes loading, the cover
            // falls, then finish.
            Assert.Equal(new[] { "start", "progress", "unload", "loaded", "progress", "finish" }, events);
            // top is the first value of exactly 1. The rise must start at 0 and take more than ten
            // calls to reach top. The value right after top must also be 1, and the last value
            // must be 0.
            int top = progress.IndexOf(1f);
            Assert.Equal(0f, progress[0]);
            Assert.True(top > 10 && progress.Skip(top + 1).First() == 1f && progress.Last() == 0f);
            Assert.True(levelOneAtUnload && gateStartedAtLoad);
            Assert.Equal("Level_Gate", MasterScene_Manager._CurrentScene);
            // End state: the first level's objects are gone, only Level_Gate is loaded, the fade
            // is clear, the loading panel is hidden and fog is off.
            Assert.Null(GameObject.Find("WorldState"));
            Assert.True(SceneManager.GetSceneByName("Level_Gate").isLoaded && !SceneManager.GetSceneByName(Scenes.FirstLevel).isLoaded);
            Assert.Equal(0f, fade.color.a);
            Assert.False(loading.activeSelf);
            Assert.False(RenderSettings.fog);
        }

        [Fact]
        public void A_master_scene_loaded_anew_changes_the_level_though_the_first_ones_transition_is_destroyed()
        {
            StartInFirstLevel();
            // LoadScene in its default single mode replaces every loaded scene, including the
            // first master scene's transition objects.
            SceneManager.LoadScene(Scenes.Master);
            EngineLoop.Step(Frame);
            // This leaves the explicit _ChangeScene below as the only thing moving to Level_Gate.
            Object.DestroyImmediate(Object.FindObjectOfType<HostFlow>()); // no Play pressed

            MasterScene_Manager._Instance._ChangeScene(Scenes.Selector("Level_Gate"));
            RunUntil(() => MasterScene_Manager._CurrentScene == "Level_Gate");
            // Passing means the change arrived and no exception was logged on the way.
            Assert.DoesNotContain(Log, l => l.type == LogType.Exception);
        }

        [Fact]
        public void Unknown_scene_logs_an_error_and_changes_nothing()
        {
            StartInFirstLevel();
            bool started = false;
            MasterScene_Manager._onStartTransistioning += () => started = true;

            MasterScene_Manager._Instance._ChangeScene("Nowhere");
            // Gives any transition three seconds to start before checking that none did.
            EngineLoop.Run(3f);

            // The error must name the requested scene, and the first level must stay current and
            // loaded.
            Assert.Contains(Log, l => l.type == LogType.Error && l.text.Contains("Nowhere"));
            Assert.False(started);
            Assert.Equal(Scenes.FirstLevel, MasterScene_Manager._CurrentScene);
            Assert.NotNull(GameObject.Find("WorldState"));
        }
    }
}
