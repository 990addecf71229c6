using UnityEngine;

namespace PritaRel.Basics
{
    /// <summary>
    /// Special script that is needed to get the boss importet
    /// </summary>
    public class BossInitialisator : MonoBehaviour
    {
        public void InitializeBoss()
        {
            // Expects an EventSequence on this same object.
            GetComponent<EventSequence>()._Startsequence();
        }
    }
}
