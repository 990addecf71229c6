/*
 * On each transition event, sets the local scale by Vector3.Lerp between StartScale and EndScale,
 * clamped to 0 to 1; (1,1,1) to (2,2,2) at 0.5 gives (1.5,1.5,1.5).
 */
using UnityEngine;
namespace Sollevik.MasterScene
{
    public class TransistionScale : MonoBehaviour
    {
        public Vector3 StartScale;
        public Vector3 EndScale;
        void Start()
        {
            MasterScene_Manager._onTransistioning += MasterScene_Manager__onTransistioning;
        }

        private void MasterScene_Manager__onTransistioning(float Transistion)
        {
            transform.localScale = Vector3.Lerp(StartScale, EndScale, Transistion);
        }

        void OnDestroy()
        {
            MasterScene_Manager._onTransistioning -= MasterScene_Manager__onTransistioning;
        }

    }
}
