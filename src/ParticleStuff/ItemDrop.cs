/*
 * When the object is killed, spawns copies of drop-table entries at its position under the shared
 * dynamic root. Rounds repeat until at least min(MinItems, MaxItems) items have dropped. In each
 * round every entry rolls 0 to 99 against its Probability, so 30 means a 30 percent chance per
 * roll and 100 always drops, and a round stops early at MaxItems.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    [Serializable]
    public class ItemDropEntry
    {
        public GameObject Object;
        public int Probability;
    }

    public int MaxItems = 1;
    public int MinItems = 1;
    public List<ItemDropEntry> DropTable = new List<ItemDropEntry>();
    public Vector3 DropRotation;

    GameobjectData objectdata;
    void OnEnable()
    {
        for (int i = 0; i < DropTable.Count; i++)
        {
            if (DropTable[i] != null && DropTable[i].Object)
            {
                // Templates are kept inactive, so each clone below is switched on after it is
                // instantiated.
                DropTable[i].Object.SetActive(false);
            }
        }
    }
    void Awake()
    {
        objectdata = GetComponent<GameobjectData>();
        objectdata.OnKilled.AddListener(()=>
        {
            int Items = 0;
            while (Items < Mathf.Min(MinItems, MaxItems) && DropTable.Exists(entry => entry.Probability > 0)) // ends when no more can drop
            {
                DropTable.Shuffle();
                for (int i = 0; i < DropTable.Count; i++)
                {
                    if (Items >= MaxItems)
                    {
                        break;
                    }
                    if(UnityEngine.Random.Range(0,100) < DropTable[i].Probability)
                    {
                        GameObject item = Instantiate(DropTable[i].Object, transform.position, Quaternion.Euler(DropRotation));
                        item.SetActive(true);
                        item.transform.SetParent(DynamicGameObjectsRoot.ROOT);
                        Items++;
                    }
                }
            }
        });
    }
}
