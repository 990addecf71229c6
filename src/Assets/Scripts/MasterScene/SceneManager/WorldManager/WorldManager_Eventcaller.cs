/*
 * On each world-information broadcast, fires OnExisting or OnNotExisting depending on whether
 * RequiredKey is present, then always fires DynamicState with that result, and can remove the key
 * afterwards. DynamicToggleEvent makes a bool UnityEvent serializable so it can be wired up in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
namespace Sollevik.MasterScene.WorldManager
{
    [System.Serializable]
    public class DynamicToggleEvent : UnityEvent<bool>
    {
    }

    public class WorldManager_Eventcaller : MonoBehaviour
    {
        public string RequiredKey;
        public bool RemoveKeyAfterwards;
        public UnityEvent OnExisting;
        public UnityEvent OnNotExisting;
        public DynamicToggleEvent DynamicState;

        // Use this for initialization
        void Start()
        {
            WorldManager._onApplyWorldInformation += WorldManager__onApplyWorldInformation;
        }

        private void OnDestroy()
        {
            WorldManager._onApplyWorldInformation -= WorldManager__onApplyWorldInformation;
        }

        private void WorldManager__onApplyWorldInformation(Dictionary<string, object> Information)
        {
            bool Switch = Information.ContainsKey(RequiredKey);
            if (Switch)
            {
                OnExisting.Invoke();
            }
            else
            {
                OnNotExisting.Invoke();
            }

            DynamicState.Invoke(Switch);

            // Removing the key edits the dictionary shared by all listeners, so listeners called
            // later see it as missing; for a stored scene, it is also gone from later broadcasts.
            if (RemoveKeyAfterwards)
                Information.Remove(RequiredKey);
        }
    }
}
