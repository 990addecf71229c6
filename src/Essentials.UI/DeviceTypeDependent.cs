/*
 * Shows one of three screen variants depending on device type and orientation. Phones always get
 * Screen_Phone; other devices get Screen_Portrait or Screen_Landscape by the current
 * Screen.orientation. Update re-runs the choice whenever the orientation changes, and any slot may
 * be left empty.
 */
using UnityEngine;

namespace Essentials.UI
{
    public class DeviceTypeDependent : MonoBehaviour
    {
        public GameObject Screen_Portrait;

        public GameObject Screen_Landscape;

        public GameObject Screen_Phone;

        /// <summary>
        /// Last orientation seen. It starts at the enum's default, so the first Update can re-run
        /// UpdateScreens once even after OnEnable.
        /// </summary>
        ScreenOrientation orientation;


        void OnEnable()
        {
            UpdateScreens();
        }


        public void UpdateScreens()
        {

            // Reads the type DeviceTypeEvaluator last computed, so that evaluation must run before
            // this component enables.
            switch (DeviceTypeEvaluator.ActualType)
            {
                case DeviceType.PHONE_PORTRAIT:
                    if (Screen_Portrait)
                        Screen_Portrait.SetActive(false);
                    if (Screen_Landscape)
                        Screen_Landscape.SetActive(false);
                    if (Screen_Phone)
                        Screen_Phone.SetActive(true);
                    break;

                default:
                    // All three are hidden first so only the one chosen below stays active. Both
                    // portrait orientations count as portrait; every other orientation counts as
                    // landscape.
                    if (Screen_Phone)
                        Screen_Phone.SetActive(false);
                    if (Screen_Portrait)
                        Screen_Portrait.SetActive(false);
                    if (Screen_Landscape)
                        Screen_Landscape.SetActive(false);

                    if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                    {
                        if (Screen_Portrait)
                            Screen_Portrait.SetActive(true);
                    }
                    else
                    {
                        if (Screen_Landscape)
                            Screen_Landscape.SetActive(true);
                    }
                    break;
            }

        }

        void Update()
        {
            if (Screen.orientation != orientation)
            {
                orientation = Screen.orientation;
                UpdateScreens();
            }
        }
    }
}
