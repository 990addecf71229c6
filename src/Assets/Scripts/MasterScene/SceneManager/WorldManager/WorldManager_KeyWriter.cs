/*
 * Marks a key as present for the target world by storing the key string as its own value.
 */
using UnityEngine;
namespace Sollevik.MasterScene.WorldManager
{
    public class WorldManager_KeyWriter : WorldManager_BaseWriter
    {
        public void _WriteKey(string key)
        {
            Write(key,key);
        }
    }
}
