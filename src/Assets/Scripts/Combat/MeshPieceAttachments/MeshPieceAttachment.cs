using UnityEngine;

namespace Sollevik.Core.LMS
{
    /// <summary>
    /// An effect that a FractureController on the same object gives to each piece of its fractured mesh.
    /// </summary>
    public abstract class MeshPieceAttachment : MonoBehaviour
    {
        public abstract void Effect(GameObject piece);
    }
}
