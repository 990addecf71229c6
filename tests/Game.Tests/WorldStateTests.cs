/*
 * Checks values that world manager writers store for a target scene. Activators, event callers and
 * readers are expected to apply them when that scene loads. The tests also check that WelcomeBack
 * appears only on a return to the first level, and that a writer without a target only logs
 * errors. Each test starts from the registered master scene with HostFlow removed, switches scenes
 * through the master scene manager, and waits on its current scene name.
 */
using System.Collections.Generic;
using Host;
using Sollevik.MasterScene;
using Sollevik.MasterScene.WorldManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class WorldStateTests : EngineTest
    {
        void StartInMasterScene()
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Master);
            // SceneManager.LoadScene completes on the next frame, so one step is needed before
            // HostFlow can be found and destroyed.
            EngineLoop.Step(Frame);
            Object.DestroyImmediate(Object.FindObjectOfType<HostFlow>()); // the test changes the scenes itself
        }

        void ChangeTo(string scene)
        {
            MasterScene_Manager._Instance._ChangeScene(scene);
            // Waits until the manager reports the new scene, then allows 1.5 s more before the
            // caller inspects it.
            RunUntil(() => MasterScene_Manager._CurrentScene == scene);
            EngineLoop.Run(1.5f);
        }

        [Fact]
        public void Values_written_for_a_scene_are_applied_when_it_loads()
        {
            var seen = new List<string>();
            // This content is created each time Vault loads, so the switches and readers exist
            // only after ChangeTo("Vault").
            EngineLoop.RegisterScene("Vault", () =>
            {
                var door = new GameObject("Door");
                var wall = new GameObject("Wall");
                var open = Add<WorldManager_Activator>("DoorSwitch");
                open.RequiredKey = "Open";
                open.TargetObjects = new[] { door };
                var closed = Add<WorldManager_Activator>("WallSwitch");
                closed.RequiredKey = "Open";
                closed.Inverted = true;
                closed.TargetObjects = new[] { wall };
                var caller = Add<WorldManager_Eventcaller>("OpenCaller");
                caller.RequiredKey = "Open";
                caller.RemoveKeyAfterwards = true;
                caller.OnExisting.AddListener(() => seen.Add("existing"));
                caller.OnNotExisting.AddListener(() => seen.Add("not existing"));
                caller.DynamicState.AddListener(state => seen.Add("state " + state));
                var score = Add<WorldManager_IntReader>("ScoreReader");
                score.RequiredKey = "Score";
                score.Existing_int.AddListener(v => seen.Add("int " + v));
                score.Existing_float.AddListener(v => seen.Add("float " + v));
            });
            StartInMasterScene();
            // Both writers target Vault through the scene selector, so values written from the
            // master scene wait for Vault's next load.
            var vault = Scenes.Selector("Vault");
            var keys = Add<WorldManager_KeyWriter>("Keys");
            keys.TargetWorld = vault;
            var ints = Add<WorldManager_IntWriter>("Ints");
            ints.TargetWorld = vault;

            keys._WriteKey("Open");
            // 7.9 goes through the int writer and is later read as int 7 and float 7, so the value
            // is stored truncated, not rounded to 8.
            ints._SetValueToWrite(7.9f);
            ints._WriteKey("Score");
            ChangeTo("Vault");

            // Door is active because Open exists, and the inverted switch hides Wall;
            // GameObject.Find does not return inactive objects.
            Assert.NotNull(GameObject.Find("Door"));
            Assert.Null(GameObject.Find("Wall"));
            Assert.Equal(new[] { "existing", "state True", "int 7", "float 7" }, seen);

            // The caller removed its key: applying the world again finds it gone.
            seen.Clear();
            // _UpdateWorld applies Vault's values to the loaded scene again. Open is now missing,
            // while Score is still present.
            keys._UpdateWorld();
            Assert.Equal(new[] { "not existing", "state False", "int 7", "float 7" }, seen);
            Assert.False(WorldManager._Instance.GetWorldInformations(vault).ContainsKey("Open"));

            // Removing Score leaves Vault with no entries.
            ints._RemoveWorldInformation("Score");
            Assert.Empty(WorldManager._Instance.GetWorldInformations(vault));

            // The readers of the earlier load have left the world event: only the live caller sees and removes the key.
            ChangeTo(Scenes.MainMenu);
            // Only Open is written for this visit, so the new ScoreReader adds nothing to seen.
            keys._WriteKey("Open");
            seen.Clear();
            ChangeTo("Vault");
            Assert.Equal(new[] { "existing", "state True" }, seen);
        }

        [Fact]
        public void Welcome_back_shows_only_on_a_return_to_the_first_level()
        {
            // Elsewhere contains a single object and is used only to leave the first level and
            // come back.
            EngineLoop.RegisterScene("Elsewhere", () => new GameObject("Elsewhere"));
            StartInMasterScene();
            // There is no WelcomeBack on the first visit; it appears only after leaving the level
            // and returning.
            ChangeTo(Scenes.FirstLevel);
            Assert.Null(GameObject.Find("WelcomeBack"));
            ChangeTo("Elsewhere");
            ChangeTo(Scenes.FirstLevel);
            Assert.NotNull(GameObject.Find("WelcomeBack"));
        }

        [Fact]
        public void A_writer_without_target_world_logs_its_error_and_writes_nothing()
        {
            StartInMasterScene();
            // The writer has no TargetWorld. Both the write and the remove are expected to log the
            // same error, and nothing reaches WorldInformation.
            var writer = Add<WorldManager_StringWriter>("Writer");
            writer._SetValueToWrite("x");

            writer._WriteKey("Name");
            writer._RemoveWorldInformation("Name");

            Assert.Equal(2, Log.FindAll(l => l.type == LogType.Error && l.text == "Error: No TargetScene has been set!").Count);
            Assert.Empty(WorldManager._Instance.WorldInformation);
        }
    }
}
