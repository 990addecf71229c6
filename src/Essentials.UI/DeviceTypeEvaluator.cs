/*
 * Classifies the device from its screen size and stores the result in static fields that other
 * components read through ActualType. Awake measures the screen, and SetDefaultDeviceOrientation
 * turns those measures into a type. Start repeats the classification with the same measures.
 */
using UnityEngine;

namespace Essentials.UI
{
    public class DeviceTypeEvaluator : MonoBehaviour
    {
        public const float MIN_TABLET_SIZE_INCH = 7;

        static float lastSize = 0;
        public const string RESOLUTION_CHANGED = "resolutionChanged";

        static DeviceType actualType;
        public static DeviceType ActualType { get { return DeviceTypeEvaluator.actualType; } }

        public static float diagonal;
        public static float screenWidth;
        public static float screenHeight;

        void Awake()
        {
            // Pixel diagonal divided by dots per inch gives inches: 1080 by 1920 at 440 dpi is
            // about 2203 pixels, or about 5 inches.
            diagonal = Mathf.Sqrt((Screen.width * Screen.width) + (Screen.height * Screen.height)) / Screen.dpi;
            screenWidth = Screen.width;
            screenHeight = Screen.height;
            SetDefaultDeviceOrientation();
        }

        public void Start()
        {
            SetDefaultDeviceOrientation();
        }

        public static void SetDefaultDeviceOrientation()
        {
            if (diagonal != lastSize)
            {
                lastSize = diagonal;
            }

            // Anything below 7 inches counts as a phone, whatever its aspect ratio.
            if (diagonal < MIN_TABLET_SIZE_INCH)
            {
                actualType = DeviceType.PHONE_PORTRAIT;
                return;
            }
            // Longer side over shorter: 2048 by 1536 gives 1.33, a 4:3 tablet, while 1920 by 1200
            // gives 1.6, a 16:9 tablet.
            if (Mathf.Max(screenWidth, screenHeight) / Mathf.Min(screenWidth, screenHeight) > 1.4) // held in portrait too
            {

                actualType = DeviceType.TABLET_169;
            }
            else
            {

                actualType = DeviceType.TABLET_43;
            }
        }

    }
}
