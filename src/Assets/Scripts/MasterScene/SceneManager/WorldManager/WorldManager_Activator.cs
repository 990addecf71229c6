/*
 * On each world-information broadcast, activates TargetObjects when RequiredKey is present, or
 * when it is absent if Inverted is set, and otherwise deactivates them. The stored value is
 * ignored, and null entries are skipped.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Sollevik.MasterScene.WorldManager
{
    public class WorldManager_Activator : MonoBehaviour
    {
        public string RequiredKey;
        public bool Inverted;
        public GameObject[] TargetObjects;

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
            // For example, if the key is present and Inverted is true, every target is
            // deactivated.
            bool Switch = Information.ContainsKey(RequiredKey);

            for (int i = 0; i < TargetObjects.Length; i++)
            {
                if (TargetObjects[i])
                {
                    if (Inverted)
                        TargetObjects[i].SetActive(!Switch);
                    else
                        TargetObjects[i].SetActive(Switch);
                }
            }
        }


    }
}
