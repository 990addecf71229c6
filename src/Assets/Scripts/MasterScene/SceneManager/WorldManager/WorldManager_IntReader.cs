/*
 * On each world-information broadcast, reads the int stored under RequiredKey and passes it to
 * both an int event and a float event; the float event gets the same number converted. The event
 * subclasses are serializable so they can be wired up in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
namespace Sollevik.MasterScene.WorldManager
{
    [System.Serializable]
    public class DynamicIntEvent : UnityEvent<int>
    {
    }

    [System.Serializable]
    public class DynamicFloatEvent : UnityEvent<float>
    {
    }

    public class WorldManager_IntReader : MonoBehaviour
    {
        public string RequiredKey;
        public bool RemoveKeyAfterwards;
        public DynamicIntEvent Existing_int;
        public DynamicFloatEvent Existing_float;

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
            if (Information.ContainsKey(RequiredKey))
            {
                int SetInt = 0;
                try
                {
                    // The unboxing cast succeeds only for a boxed int; a stored string or float
                    // throws, and the early return also skips the removal below.
                    SetInt = (int)Information[RequiredKey];
                }
                catch
                {
                    return;
                }

                Existing_int.Invoke(SetInt);
                Existing_float.Invoke(SetInt);
            }

            // Removal runs even when the key was absent, in which case it changes nothing.
            if (RemoveKeyAfterwards)
                Information.Remove(RequiredKey);
        }


    }
}
