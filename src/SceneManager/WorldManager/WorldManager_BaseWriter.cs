/*
 * Base class for the writer components that forwards writes, removals and re-broadcasts to the
 * WorldManager singleton for TargetWorld; a write or removal with no target logs an error and does
 * nothing.
 */
using UnityEngine;
namespace Sollevik.MasterScene.WorldManager
{
    public class WorldManager_BaseWriter : MonoBehaviour
    {
        public MasterScene_Selector TargetWorld;

        protected void Write(string key, object obj)
        {
            if (TargetWorld == null)
            {
                Debug.LogError("Error: No TargetScene has been set!");
                return;
            }
            WorldManager._Instance.SetWorldInformation(TargetWorld, key, obj);
        }


        public void _RemoveWorldInformation(string Key)
        {
            if (TargetWorld == null)
            {
                Debug.LogError("Error: No TargetScene has been set!");
                return;
            }

            WorldManager._Instance.RemoveWorldInformation(TargetWorld, Key);
        }

        /// <summary>
        /// Needs no target: it re-broadcasts the current scene's data, so written values reach
        /// listeners without a level load.
        /// </summary>
        public void _UpdateWorld()
        {
            WorldManager._Instance.UpdateWorld();
        }
    }
}
