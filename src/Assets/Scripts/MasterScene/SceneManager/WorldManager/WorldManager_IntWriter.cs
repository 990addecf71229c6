/*
 * Stores ValueToWrite under the given key for the target world; the float setter truncates toward
 * zero, so 2.9 becomes 2 and -2.9 becomes -2.
 */
using UnityEngine;
namespace Sollevik.MasterScene.WorldManager
{
    public class WorldManager_IntWriter : WorldManager_BaseWriter
    {
        public int ValueToWrite = 0;
        

        public void _WriteKey(string key)
        {
            Write(key,ValueToWrite);
        }

        public void _SetValueToWrite(int Value)
        {
            ValueToWrite = Value;
        }

        public void _SetValueToWrite(float Value)
        {
            ValueToWrite = (int)Value;
        }
    }
}
