/*
 * Holds lists of items keyed by item type name. _getItem returns the entry at an index within the
 * list for a type. It returns BasicItem.NullObject when the type is missing, the index is out of
 * range or the slot is null.
 */
using Sollevik.Utility;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ItemStorage : SerializableDictionary.Storage<List<BasicItem>>
{

}

[System.Serializable]
public class ItemDictionary : SerializableDictionary<string, List<BasicItem>, ItemStorage>
{

}

[CreateAssetMenu()]
public class Database : ScriptableObject
{
    public ItemDictionary ItemDatabase;

    //Fetch item data from items by their ID
    public BasicItem _getItem(int index, ItemType Type)
    {
        var result = BasicItem.NullObject;
        // Keys are ItemType names, so the dictionary's string keys must match the type names
        // exactly.
        if (ItemDatabase.ContainsKey(Type.ToString()))
        {
            var dataset = ItemDatabase[Type.ToString()];
            if (index >= 0 && index < dataset.Count)
            {
                if (dataset[index] != null)
                {
                    result = dataset[index];
                }
            }
        }

        if (result.Validate)
        {
            // Only an item that validates gets its list index written as its ID.
            result.ID = index;
        }

        return result;
    }
}
