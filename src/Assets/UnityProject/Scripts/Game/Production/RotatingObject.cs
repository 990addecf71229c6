using UnityEngine;

namespace Sollevik.Core.Samples
{
    /// <summary>Spins its transform each frame (e.g. a gem shown in the NFT production scene).</summary>
    public class RotatingObject : MonoBehaviour
    {
        public Vector3 RotationSpeed = new Vector3(0, 45, 0);

        void Update()
        {
            transform.Rotate(RotationSpeed * Time.deltaTime);
        }
    }
}
