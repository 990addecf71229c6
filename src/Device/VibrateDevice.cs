/*
 * Keeps the vibration preference in PlayerPrefs as an int, where 1 means allowed and 0 means not,
 * and mirrors it in the static DisableVibrations flag. Awake loads the saved value into the
 * optional toggle and the flag. _AllowVibrations writes changes back, and _Vibrate reads the flag
 * before doing anything.
 */
using UnityEngine;
using UnityEngine.UI;

public class VibrateDevice : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance and caller share one value; it always holds the inverse of the
    /// stored preference.
    /// </summary>
    public static bool DisableVibrations;
    private const string PREF_KEY = "AllowVibrations";
    public Toggle VibrateToggle;

    private void Awake()
    {
        // A missing key returns the default 1, so vibrations start allowed on a first run.
        bool state = (PlayerPrefs.GetInt(PREF_KEY, 1) == 1);

        if (VibrateToggle)
            VibrateToggle.isOn = state;

        DisableVibrations = !state;
    }

    public void _AllowVibrations(bool state)
    {
        DisableVibrations = !state;
        // PlayerPrefs.Save writes to disk straight away rather than waiting for a normal quit.
        PlayerPrefs.SetInt(PREF_KEY, state ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void _Vibrate(float durationInSeconds)
    {
        // Only run if the component is active and enabled
        if (!isActiveAndEnabled)
            return;

        // Bail if vibration is disabled
        if (DisableVibrations)
            return;

        // Fallback (unsupported platform)
        Debug.Log("Vibration not supported on this platform.");
    }
}
