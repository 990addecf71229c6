using UnityEngine;
using UnityEngine.UI;
namespace Sollevik.MasterScene
{
    public class TransistionFade : MonoBehaviour
    {
        Image image;
        void Start()
        {
            image = GetComponent<Image>();
            MasterScene_Manager._onTransistioning += SceneManagement_onTransistioning;
        }

        private void SceneManagement_onTransistioning(float Transistion)
        {

            if (!image)
                return;

            Color color = image.color;
            color.a = Transistion;
            image.color = color;

        }

        
    }
}
