using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sollevik.Utility
{
    public static class SerializableDictionary
    {
        /// <summary>A value of a dictionary in a form that Unity serializes (lists of lists are not).</summary>
        [Serializable]
        public class Storage<T>
        {
            public T data;
        }
    }

    /// <summary>
    /// A dictionary that Unity serializes: its keys and its values (each in a TValueStorage) are kept as two lists.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue, TValueStorage> where TValueStorage : SerializableDictionary.Storage<TValue>, new()
    {
        [SerializeField] List<TKey> keys = new List<TKey>();
        [SerializeField] List<TValueStorage> values = new List<TValueStorage>();

        public bool ContainsKey(TKey key)
        {
            return keys.Contains(key);
        }

        public TValue this[TKey key]
        {
            get
            {
                int index = keys.IndexOf(key);
                if (index < 0)
                    throw new KeyNotFoundException("The key " + key + " is not in the dictionary.");
                return values[index].data;
            }
            set
            {
                int index = keys.IndexOf(key);
                if (index < 0)
                {
                    keys.Add(key);
                    values.Add(new TValueStorage { data = value });
                }
                else
                    values[index] = new TValueStorage { data = value };
            }
        }
    }
}
