/*
 * Applies a rotation policy chosen by device type when the object is enabled. Each
 * DeviceOrientationManifest holds the allowed autorotation directions plus a target orientation.
 * Apply writes them to Screen and remembers the last two manifests applied.
 */
using UnityEngine;

namespace Essentials.UI
{
    public class DeviceTypeOrientation : MonoBehaviour
    {
        public DeviceOrientationManifest Screen_Tablet_43;
        public DeviceOrientationManifest Screen_Tablet_169;
        public DeviceOrientationManifest Screen_Phone;
      


        void OnEnable()
        {
            // A type with no matching case applies nothing and leaves the screen settings as they
            // were.
            switch (DeviceTypeEvaluator.ActualType)
            {
                case DeviceType.PHONE_PORTRAIT:
                    Screen_Phone.Apply();
                    break;

                case DeviceType.TABLET_169:
                    Screen_Tablet_169.Apply();
                    break;

                case DeviceType.TABLET_43:
                    Screen_Tablet_43.Apply();
                    break;

            }
        }

        void SetAutoRotate()
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
    }


    [System.Serializable]
    public struct DeviceOrientationManifest
    {
        public static DeviceOrientationManifest LastAppliedManifest;
        public static DeviceOrientationManifest PreviousAppliedManifest;

        public ScreenOrientation TargetOrientation;

        public bool AllowPortraitUp;
        public bool AllowPortraitDown;
        public bool AllowLandscaleLeft;
        public bool AllowLandscaleRight;

        public void Apply()
        {
            // Shifts the history before storing this one. Because the manifest is a struct, the
            // stored value is a copy, and later edits to a field do not change it.
            PreviousAppliedManifest = LastAppliedManifest;
            LastAppliedManifest = this;
            Screen.autorotateToLandscapeLeft = AllowLandscaleLeft;
            Screen.autorotateToLandscapeRight = AllowLandscaleRight;
            Screen.autorotateToPortrait = AllowPortraitUp;
            Screen.autorotateToPortraitUpsideDown = AllowPortraitDown;
            // Set after the autorotation flags, which the screen follows when the target is
            // AutoRotation.
            Screen.orientation = TargetOrientation;
        }

    }
}
