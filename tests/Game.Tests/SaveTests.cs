/*
 * Drives SaveSystem, the static SaveGame.CurrentSaveGame and the saveables through five cases: a
 * save made in one scene and loaded from another, and saveables without scene-set ids. It also
 * covers refusal when no save is selected or the file is bad, play time carrying over, and
 * deletion with renumbering. The selected save is static, so the constructor clears it before each
 * test. Every test reads and writes the same file at SaveFile.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Host;
using Sollevik.MasterScene;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class SaveTests : EngineTest
    {
        /// <summary>
        /// Save stores Value under "Value". Load's unboxing cast throws unless the stored object is
        /// an int.
        /// </summary>
        class Counter : SaveableBehaviour
        {
            public int Value;
            public override Dictionary<string, object> Save() => new Dictionary<string, object> { ["Value"] = Value };
            public override void Load(Dictionary<string, object> information) => Value = (int)information["Value"];
        }

        static string SaveFile => Path.Combine(Application.persistentDataPath, "savedGames.swag");

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and no
        /// selection carries over.
        /// </summary>
        public SaveTests() => SaveGame.CurrentSaveGame = null;

        [Fact]
        public void A_loaded_save_returns_to_its_scene_and_gives_the_saveables_their_data_back()
        {
            Scenes.Register();
            // Harbor holds only the World saveable; Cave adds the Crystals counter and a save
            // point.
            EngineLoop.RegisterScene("Harbor", () => Add<SaveWorld>("World").ID.uniqueId = "World");
            EngineLoop.RegisterScene("Cave", () =>
            {
                Add<SaveWorld>("World").ID.uniqueId = "World";
                Add<Counter>("Crystals").ID.uniqueId = "Crystals";
                Add<SavePoint>("SavePoint");
            });
            void ChangeTo(string scene)
            {
                MasterScene_Manager._Instance._ChangeScene(scene);
                RunUntil(() => MasterScene_Manager._CurrentScene == scene);
                // After the change is reported, 1.5 more seconds of game time run before the scene
                // is read.
                EngineLoop.Run(1.5f);
            }
            SceneManager.LoadScene(Scenes.Master);
            EngineLoop.Step(Frame);
            // HostFlow is removed after the master scene's first frame; from then on only the test
            // changes scenes.
            Object.DestroyImmediate(Object.FindObjectOfType<HostFlow>());
            var save = SaveSystem.getSingleton;

            save._CreateNewSave();
            ChangeTo("Cave");
            Object.FindObjectOfType<Counter>().Value = 5;
            Object.FindObjectOfType<SavePoint>().ForceSave();
            // The play time at the moment of saving, compared again after reading the file back.
            float played = SaveGame.CurrentSaveGame.Seconds;

            Assert.Contains(Log, l => l.text == "new savegame addet");
            Assert.Contains(Log, l => l.text == "Savefile sucessfully saved");
            Assert.True(File.Exists(SaveFile));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "savescreen0")));
            Assert.True(played > 2f);

            ChangeTo("Harbor");
            Assert.Null(Object.FindObjectOfType<Counter>());
            // Order matters: Load reads the file, _SelectSaveGame(0) makes save 0 current, and
            // _ApplyData then changes to its saved scene, Cave.
            save.Load();
            save._SelectSaveGame(0);
            Assert.Equal(played, SaveGame.CurrentSaveGame.Seconds);
            save._ApplyData();
            RunUntil(() => MasterScene_Manager._CurrentScene == "Cave");
            EngineLoop.Run(1.5f);

            Assert.Contains(Log, l => l.text == "Savefile sucessfully loadet");
            Assert.False(SceneManager.GetSceneByName("Harbor").isLoaded);
            Assert.Equal(5, Object.FindObjectOfType<Counter>().Value);
        }

        [Fact]
        public void Two_saveables_without_an_id_set_by_the_scene_keep_their_own_data()
        {
            SaveSystem save = null;
            Counter first = null, second = null;
            LoadScene("Room", () =>
            {
                save = Add<SaveSystem>("SaveSystem");
                first = Add<Counter>("First");
                second = Add<Counter>("Second");
            });
            first.Value = 1;
            second.Value = 2;
            save._CreateNewSave();
            save._Save();

            first.Value = second.Value = 0;
            save._ApplyData();

            // Each counter gets its own value back, so their data was not stored under a shared
            // key.
            Assert.Equal((1, 2), (first.Value, second.Value));
        }

        [Fact]
        public void Without_a_selected_save_nothing_is_saved_or_applied_and_bad_selections_and_files_are_refused()
        {
            SaveSystem save = null;
            LoadScene("Menu", () => save = Add<SaveSystem>("SaveSystem"));

            save._Save();
            // With no save selected, _ApplyData returns false and _Save writes no file.
            Assert.False(save._ApplyData());
            Assert.False(File.Exists(SaveFile));
            Assert.Contains(Log, l => l.type == LogType.Warning && l.text == "No Savegame loadet, saving now would kill all savegames. Please Load first");
            Assert.Contains(Log, l => l.type == LogType.Warning && l.text == "failed starting because no savegame exists or no save selected");

            save._CreateNewSave();
            var selected = SaveGame.CurrentSaveGame;
            // Only ID 0 exists after one _CreateNewSave, so ID 1 is refused and the selection
            // stays the same object.
            save._SelectSaveGame(1);
            Assert.Contains(Log, l => l.type == LogType.Warning && l.text == "The requested Savegame with ID 1 doesnt exist");
            Assert.Same(selected, SaveGame.CurrentSaveGame);

            File.WriteAllText(SaveFile, "not a save file");
            save.Load();
            Assert.Contains(Log, l => l.text == "Savefile corrupted");
            // The text file is refused and the list in memory is left as it was.
            Assert.Equal(new[] { selected }, save.savedGames);

            var replaced = new SaveGame(); // a save whose data holds a type that no save holds
            replaced.SaveInformation["World"] = new Dictionary<string, object> { ["WORLD"] = new System.Text.StringBuilder("Cave") };
            // A well-formed BinaryFormatter file holding one SaveGame, which is refused as well.
            using (var file = File.Create(SaveFile)) new BinaryFormatter().Serialize(file, new List<SaveGame> { replaced });
            save.Load();
            Assert.Equal(2, Log.FindAll(l => l.text == "Savefile corrupted").Count);
            Assert.Equal(new[] { selected }, save.savedGames);
        }

        [Fact]
        public void The_play_time_of_the_selected_save_carries_seconds_into_minutes_and_minutes_into_hours()
        {
            SaveSystem save = null;
            LoadScene("Menu", () => save = Add<SaveSystem>("SaveSystem"));
            save._CreateNewSave();
            SaveGame.CurrentSaveGame.Seconds = 59.99f;
            SaveGame.CurrentSaveGame.Minutes = 59;

            // One frame takes 59.99 seconds past 60, which must carry into a 60th minute and that
            // minute into one hour.
            EngineLoop.Step(Frame);

            Assert.Equal((1, 0), (SaveGame.CurrentSaveGame.Hours, SaveGame.CurrentSaveGame.Minutes));
            // The seconds restart near 0, at most one frame's worth.
            Assert.InRange(SaveGame.CurrentSaveGame.Seconds, 0f, Frame);
        }

        [Fact]
        public void Deleting_one_save_rewrites_the_file_and_renumbers_the_rest_and_deleting_all_leaves_none()
        {
            SaveSystem save = null;
            LoadScene("Menu", () => save = Add<SaveSystem>("SaveSystem"));
            save._CreateNewSave();
            save._CreateNewSave();
            save._Save();

            save._DeleteSaveGame(0);
            // Deleting the selected save leaves none current.
            Assert.Null(SaveGame.CurrentSaveGame);
            save.Load();
            // The survivor, formerly ID 1, reads back as ID 0, and the new save then takes ID 1.
            Assert.Equal(new[] { 0 }, save.savedGames.ConvertAll(s => s.ID));
            save._CreateNewSave();
            Assert.Equal(new[] { 0, 1 }, save.savedGames.ConvertAll(s => s.ID));

            save._DeleteAllSave();
            save.Load();
            // After _DeleteAllSave, the next Load finds an empty list.
            Assert.Empty(save.savedGames);
        }
    }
}
