/*
 * On each transition event, rotates this object's RectTransform by interpolating Euler angles
 * between eulerAngles_Start and eulerAngles_End; with the defaults, 0.5 gives 180 degrees about z.
 */
using UnityEngine;
namespace Sollevik.MasterScene
{
    public class TransistionRotate : MonoBehaviour
    {
        public Vector3 eulerAngles_Start = new Vector3(0,0,0);
        public Vector3 eulerAngles_End = new Vector3(0, 0, 360);

        void Start()
        {
            MasterScene_Manager._onTransistioning += MasterScene_Manager__onTransistioning;
        }

        private void MasterScene_Manager__onTransistioning(float Transistion)
        {
            // Vector3.Lerp clamps the value to 0 to 1, so values outside that range hold the start
            // or end angles.
            GetComponent<RectTransform>().rotation = Quaternion.Euler(Vector3.Lerp(eulerAngles_Start, eulerAngles_End, Transistion));
        }

        void OnDestroy()
        {
            MasterScene_Manager._onTransistioning -= MasterScene_Manager__onTransistioning;
        }

        
    }
}
