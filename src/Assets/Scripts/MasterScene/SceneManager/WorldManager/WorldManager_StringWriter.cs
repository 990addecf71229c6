/*
 * Stores ValueToWrite, a string that starts as "-", under the given key for the target world.
 */
using UnityEngine;
namespace Sollevik.MasterScene.WorldManager
{
    public class WorldManager_StringWriter : WorldManager_BaseWriter
    {
        public string ValueToWrite = "-";

        public void _WriteKey(string key)
        {
            Write(key, ValueToWrite);
        }

        public void _SetValueToWrite(string Value)
        {
            ValueToWrite = Value;
        }
    }
}
