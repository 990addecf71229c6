/*
 * On each transition event, sets the alpha of this object's Image to the transition value and
 * keeps its RGB, so 0.25 makes it one quarter opaque. It does nothing if no Image is found.
 */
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
            MasterScene_Manager._onTransistioning += MasterScene_Manager__onTransistioning;
        }

        private void MasterScene_Manager__onTransistioning(float Transistion)
        {

            if (!image)
                return;

            Color color = image.color;
            color.a = Transistion;
            image.color = color;

        }

        
    }
}
