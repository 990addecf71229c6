using UnityEngine;
namespace Sollevik.MasterScene
{
    public class TransistionScale : MonoBehaviour
    {
        public Vector3 StartScale;
        public Vector3 EndScale;
        void Start()
        {
            MasterScene_Manager._onTransistioning += SceneManagement_onTransistioning;
        }

        private void SceneManagement_onTransistioning(float Transistion)
        {
            transform.localScale = Vector3.Lerp(StartScale, EndScale, Transistion);
        }

        void OnDestroy()
        {
            MasterScene_Manager._onTransistioning -= SceneManagement_onTransistioning;
        }

    }
}
