using UnityEngine;
using UnityEngine.Events;

namespace PritaRel.Basics
{
    /// <summary>
    /// This script can run events at the beginning of a level
    /// </summary>
    public class ProceduralLevelObject_Event : MonoBehaviour, IProceduralLevelObject
    {
        public UnityEvent OnCreated;

        /// <summary>
        /// Forwards generation to the listeners wired in the inspector.
        /// </summary>
        public void Generate()
        {
            OnCreated.Invoke();
        }
    }
}
