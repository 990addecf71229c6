/*
 * Holds all save games in one list stored as a single binary file in the persistent data folder,
 * and moves data between the selected save game and registered SaveableBehaviour components.
 * Saving collects each component's Save dictionary under its ID; after a level finishes loading,
 * matching components receive theirs through Load, and the map is emptied when a level begins
 * unloading. A save game must be selected before _Save will write.
 */
using System.Collections.Generic;
using System;
using Sollevik;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Sollevik.MasterScene;
using System.IO;
using UnityEngine;

public class SaveSystem:MonoBehaviour
{
    /// <summary>
    /// A save game's ID equals its index here; _CreateNewSave and _DeleteSaveGame keep that true
    /// and _SelectSaveGame relies on it.
    /// </summary>
    public List<SaveGame> savedGames = new List<SaveGame>();
    /// <summary>
    /// Keyed by each component's ID string; rebuilt empty on Awake and on every level unload so
    /// components of the old level are neither saved nor loaded.
    /// </summary>
    public Dictionary<string, SaveableBehaviour> SaveableBehaviourMap = new Dictionary<string, SaveableBehaviour>();
    public SaveGame current;

    static SaveSystem instance;

    public void Awake()
    {
        SaveableBehaviourMap = new Dictionary<string, SaveableBehaviour>();
        instance = this;
        MasterScene_Manager._onBeginUnloadingLevel += MasterScene_Manager__onBeginUnloadingLevel;
        MasterScene_Manager._onFinishedLoadingLevel += () => _ApplyData();
    }

    void MasterScene_Manager__onBeginUnloadingLevel()
    {
        SaveableBehaviourMap = new Dictionary<string, SaveableBehaviour>();
    }

    public void _Save(SavePoint savepoint=null)
    {
        // The file is replaced wholesale from savedGames, so writing without a loaded and selected
        // save could overwrite every stored slot.
        if (SaveGame.CurrentSaveGame == null)
        {
            Debug.LogWarning("No Savegame loadet, saving now would kill all savegames. Please Load first");
            return;
        }
        AssignData();
        BinaryFormatter bf = new BinaryFormatter();
        FileStream F_STREAM = File.Create(Application.persistentDataPath + "/" + "savedGames.swag");
        bf.Serialize(F_STREAM, savedGames);
        
        F_STREAM.Close();
        Debug.Log("Savefile sucessfully saved");
    }
    public void ForceSave()
    {
        AssignData();
        BinaryFormatter bf = new BinaryFormatter();
        FileStream F_STREAM = File.Create(Application.persistentDataPath + "/" + "savedGames.swag");
        bf.Serialize(F_STREAM, savedGames);
        F_STREAM.Close();
        Debug.Log("Savefile sucessfully saved");
    }
    /// <summary>
    /// Replaces savedGames with the file's contents; if the file is missing the list is left
    /// unchanged, and if reading fails the old list is kept and the error only logged.
    /// </summary>
    public void Load()
    {

        if (File.Exists(Application.persistentDataPath + "/" + "savedGames.swag"))
        {
            BinaryFormatter bf = new BinaryFormatter { Binder = new SaveGameBinder() };

            FileStream F_STREAM = File.Open(Application.persistentDataPath + "/" + "savedGames.swag", FileMode.Open);
            try
            {
                savedGames = (List<SaveGame>)bf.Deserialize(F_STREAM);
            }                                                           
            catch
            {
                F_STREAM.Close();
                Debug.Log("Savefile corrupted");
                return;
            }
            F_STREAM.Close();
            Debug.Log("Savefile sucessfully loadet");
        }

    }
    /// <summary>
    /// Makes the save at index ID current, both in the static SaveGame.CurrentSaveGame used by
    /// saving, applying and the play timer, and in the current field.
    /// </summary>
    public void _SelectSaveGame(int ID)
    {


        if (savedGames == null)
        {
            Debug.LogWarning("No Saved Games. SaveFile should be loadet");
            return;
        }
        if (ID >= savedGames.Count)
        {
            Debug.LogWarning("The requested Savegame with ID " + ID + " doesnt exist");
            return;
        }
        SaveGame.CurrentSaveGame = savedGames[ID];
        current = savedGames[ID];
        Debug.Log("Safegame NR "+ID+" selected");
        return;
    }

    /// <summary>
    /// Reads the file first so the new slot is appended to the stored slots, then selects it;
    /// nothing is written until the next save.
    /// </summary>
    public void _CreateNewSave()
    {
        Load();
        SaveGame sv = new SaveGame();
        sv.ID = savedGames.Count;
        savedGames.Add(sv);
        _SelectSaveGame(sv.ID);
        Debug.Log("new savegame addet");
    }
    public void _DeleteAllSave()
    {
        Load();
        savedGames.Clear();
        ForceSave();
        Debug.Log("All Savegames deleted");
    }
    /// <summary>
    /// Removes one slot and rewrites the file at once; later IDs shift down and the selection is
    /// cleared, so a save must be reselected before _Save writes again.
    /// </summary>
    public void _DeleteSaveGame(int ID)
    {
        Debug.LogWarning("Savegame " + ID + " deleted");
        if (ID >= savedGames.Count)
        {
            return;
        }
        savedGames.RemoveAt(ID);
        // E.g. deleting ID 1 from 0,1,2,3 leaves 0,2,3, renumbered to 0,1,2.
        for (int i = ID; i < savedGames.Count; i++) savedGames[i].ID = i;
        SaveGame.CurrentSaveGame = null;
        BinaryFormatter bf = new BinaryFormatter();
        FileStream F_STREAM = File.Create(Application.persistentDataPath + "/" + "savedGames.swag");
        bf.Serialize(F_STREAM, savedGames);
        
        F_STREAM.Close();

    }

    /// <summary>
    /// Assigns the Data of all savable Behaviours.
    /// </summary>
    private void AssignData()
    {
        if (SaveGame.CurrentSaveGame == null)
        {
            Debug.LogWarning("Cannot assign data. No savegame is selected");
            return;
        }
        // Each entry replaces older data under the same key; entries of components absent from the
        // current level stay in the save.
        foreach (var item in SaveableBehaviourMap)
        {
            SaveGame.CurrentSaveGame.SaveInformation[item.Key] = item.Value.Save();
        }
        Screencapture.MakeScreenshot("savescreen" + SaveGame.CurrentSaveGame.ID);

    }
    /// <summary>
    /// Applies the Data to all savable Behaviours
    /// </summary>
    /// <returns>Successful action</returns>
    public bool _ApplyData()
    {
        SaveGame savegame = SaveGame.CurrentSaveGame;
        if (savegame == null)
        {
            Debug.LogWarning("failed starting because no savegame exists or no save selected");
            return false;
        }
        foreach (var item in SaveableBehaviourMap)
        {
            if (savegame.SaveInformation.ContainsKey(item.Key))
            {
                item.Value.Load(savegame.SaveInformation[item.Key]);
            }
        }

        return false;
    }

    public static SaveSystem getSingleton => instance;


    /// <summary>
    /// Advances the selected save's play time with carries: e.g. 59.99 s plus a 0.02 s frame
    /// becomes 1 more minute and 0.01 s.
    /// </summary>
    private void Update()
    {
        if (SaveGame.CurrentSaveGame != null)
        {
            SaveGame.CurrentSaveGame.Seconds +=Time.deltaTime;
            if (SaveGame.CurrentSaveGame.Seconds >= 60.0f)
            {
                SaveGame.CurrentSaveGame.Minutes++;
                SaveGame.CurrentSaveGame.Seconds -= 60.0f;
            }
            if (SaveGame.CurrentSaveGame.Minutes >= 60)
            {
                SaveGame.CurrentSaveGame.Hours++;
                SaveGame.CurrentSaveGame.Minutes -= 60;
            }
        }
    }

    // Reading the save file binds only the types a save holds: a replaced file can make the formatter create no other type.
    class SaveGameBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsSaveType(type))
                throw new SerializationException("Not a type of a save: " + typeName);
            return type;
        }

        /// <summary>
        /// Accepts SaveGame, string, object, primitives, and System.Collections.Generic types whose
        /// type arguments pass the same test, e.g. List&lt;SaveGame&gt; or Dictionary&lt;String,
        /// Dictionary&lt;String, object&gt;&gt;.
        /// </summary>
        static bool IsSaveType(Type type) => type == typeof(SaveGame) || type == typeof(string) || type == typeof(object) || type.IsPrimitive
            || type.IsGenericType && type.Namespace == "System.Collections.Generic" && Array.TrueForAll(type.GetGenericArguments(), IsSaveType);
    }
}
