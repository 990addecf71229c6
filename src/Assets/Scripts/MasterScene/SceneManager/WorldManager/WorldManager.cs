/*
 * Keeps a key/value store for each scene, reached through a selector's SceneName. When the master
 * scene manager reports that a level has finished loading, or when UpdateWorld is called, the
 * current scene's dictionary is broadcast through the static _onApplyWorldInformation event.
 * Listeners receive the stored dictionary itself, so changes they make persist in the store. The
 * singleton reference and the store are set up in Start, and _Instance returns null before that.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Sollevik.MasterScene.WorldManager
{
    public class WorldManager : MonoBehaviour
    {

        
        #region Instance

        /// <summary>
        /// The most recent WorldManager to run Start becomes the instance.
        /// </summary>
        private static WorldManager instance;

        public static WorldManager _Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// The outer key is a scene name, and the inner dictionary maps keys to values of any type.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> WorldInformation;

        //Invokation
        public delegate void ApplyWorldInformation(Dictionary<string, object> Information);
        public static event ApplyWorldInformation _onApplyWorldInformation;

        // Use this for initialization
        private void Start()
        {
            instance = this;

            WorldInformation = new Dictionary<string, Dictionary<string, object>>();

            MasterScene_Manager._onFinishedLoadingLevel += MasterScene_Manager__onFinishedLoadingLevel;
        }

        private void MasterScene_Manager__onFinishedLoadingLevel()
        {
            if (WorldInformation.ContainsKey(MasterScene_Manager._CurrentScene))
            {
                if (_onApplyWorldInformation != null)
                    _onApplyWorldInformation(WorldInformation[MasterScene_Manager._CurrentScene]);
            }
            else
            {
                // A scene with no stored data gets a fresh empty dictionary, so every listener
                // sees each key as missing, and any removals they make are discarded.
                if (_onApplyWorldInformation != null)
                    _onApplyWorldInformation(new Dictionary<string, object>());
            }
        }


        public void SetWorldInformation(MasterScene_Selector World, string Key, object Value)
        {
            // The scene's dictionary is created on its first write; the indexer then adds the key
            // or overwrites it.
            if (!WorldInformation.ContainsKey(World.SceneName))
                WorldInformation[World.SceneName] = new Dictionary<string, object>();

            WorldInformation[World.SceneName][Key] = Value;
        }
        public Dictionary<string, object> GetWorldInformations(MasterScene_Selector World)
        {
            // A missing or destroyed selector yields a new, unstored dictionary, so edits to it
            // are lost, while a known scene returns its live dictionary.
            if (!World)
                return new Dictionary<string, object>();

            if (WorldInformation.ContainsKey(World.SceneName))
                return WorldInformation[World.SceneName];
            return new Dictionary<string, object>();
        }

        public void RemoveWorldInformation(MasterScene_Selector World, string Key)
        {
            // This creates an empty entry for an unknown scene; removing an absent key changes
            // nothing.
            if (!WorldInformation.ContainsKey(World.SceneName))
                WorldInformation[World.SceneName] = new Dictionary<string, object>();

            WorldInformation[World.SceneName].Remove(Key);
        }

        public void UpdateWorld()
        {
            // Re-broadcasts the current scene's data without a level load.
            MasterScene_Manager__onFinishedLoadingLevel();
        }
    }
}
