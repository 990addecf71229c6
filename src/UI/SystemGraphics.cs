/*
 * Builds and saves graphics options: anti-aliasing, resolution, fullscreen and a 60 FPS cap, each
 * under its own PlayerPrefs key. Awake fills each control, applies the saved value and only then
 * subscribes the change handler, so setting up fires no callbacks. In the resolution dropdown,
 * entry 0 is a label for the active resolution and entries 1..n map to resolutionlist[i - 1].
 * ChangeResolution relies on this layout when it relabels entry 0 and selects it again.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SystemGraphics : MonoBehaviour
{
    public TMP_Dropdown AntiAliasingOption;
    public TMP_Dropdown  ResolutionOption;
    public Toggle FullscreenOption;
    public Toggle LimitFPSToggle;
    public List<Resolution> resolutionlist;

    private const string PREF_AA = "GraphicsSetting_AntiAliasing";
    private const string PREF_RES = "GraphicsSetting_Resolution";
    private const string PREF_FULLSCREEN = "GraphicsSetting_Fullscreen";
    private const string PREF_LIMITFPS = "GraphicsSetting_LimitFPS";

    private void Awake()
    {
        SetupAntiAliasing();
        SetupResolution();
        SetupFullscreen();
        SetupToggle();
    }

    public void SetupResolution()
    {
        resolutionlist = new List<Resolution>();

        Resolution[] resolutions = Screen.resolutions;

        foreach (Resolution res in resolutions)
        {
            // Exact duplicates from Screen.resolutions are skipped.
            if (!resolutionlist.Contains(res))
            {
                resolutionlist.Add(res);
            }
        }

        List<TMP_Dropdown.OptionData> newOptions = new List<TMP_Dropdown.OptionData>();

        // Entry 0 starts as the current window size, with no refresh rate.
        newOptions.Add(new TMP_Dropdown.OptionData(Screen.width + "x" + Screen.height));

        for (int i = 0; i < resolutionlist.Count; i++)
        {
            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData(
                resolutionlist[i].width + "x" + resolutionlist[i].height + " " + Mathf.Round((float)resolutionlist[i].refreshRateRatio.value) + "Hz"
            );

            newOptions.Add(option);
        }

        ResolutionOption.options = newOptions;

        int savedResolutionIndex = PlayerPrefs.GetInt(PREF_RES, 0);
        // An index equal to resolutionlist.Count is still valid, because the options hold Count +
        // 1 entries.
        if (savedResolutionIndex > resolutionlist.Count)
            savedResolutionIndex = 0; // saved on a display with more resolutions: the current one
        ResolutionOption.value = savedResolutionIndex;
        // The handler is not yet subscribed, so only this explicit call applies the saved choice.
        ChangeResolution(savedResolutionIndex);

        ResolutionOption.onValueChanged.AddListener(ChangeResolution);
    }

    public void SetupAntiAliasing()
    {
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>
        {
            new TMP_Dropdown.OptionData("Off"),
            new TMP_Dropdown.OptionData("1x"),
            new TMP_Dropdown.OptionData("2x"),
            new TMP_Dropdown.OptionData("4x"),
            new TMP_Dropdown.OptionData("8x")
        };
        AntiAliasingOption.options = options;

        int savedAntiAliasingLevel = PlayerPrefs.GetInt(PREF_AA, 0);
        AntiAliasingOption.value = savedAntiAliasingLevel;
        ChangeAntiAliasing(savedAntiAliasingLevel);

        AntiAliasingOption.onValueChanged.AddListener(ChangeAntiAliasing);
    }
    public void ChangeAntiAliasing(int value)
    {
        // Dropdown index to sample count: 0→0, 1→1, 2→2, 3→4, 4→8.
        int aaLevel = value == 0 ? 0 : (int)Mathf.Pow(2, value - 1);
        QualitySettings.antiAliasing = aaLevel;

        // The dropdown index is saved, not the sample count, so loading it maps back through the
        // same formula.
        PlayerPrefs.SetInt(PREF_AA, value);
        PlayerPrefs.Save();

        Debug.Log($"Anti-Aliasing changed to: {aaLevel}x");
    }

    public void ChangeResolution(int value)
    {
        // Entry 0 is only the label for the active resolution. Selecting it, or the reset to 0
        // below firing the listener, does nothing.
        if (value == 0)
            return;

        Resolution res = resolutionlist[value - 1];

        // Keeps the current fullscreen state, so only the size changes.
        Screen.SetResolution(res.width, res.height, Screen.fullScreen);

        PlayerPrefs.SetInt(PREF_RES, value);
        PlayerPrefs.Save();
        // Entry 0 is relabelled with the chosen mode and selected, so the closed dropdown shows
        // the active resolution while the pref keeps the list index.
        ResolutionOption.options[0].text = res.width.ToString() + "x" + res.height.ToString() + " " + Mathf.Round((float)res.refreshRateRatio.value).ToString() + "Hz";
        ResolutionOption.value = 0;
    }

    public void SetupToggle()
    {
        bool isLimited = PlayerPrefs.GetInt(PREF_LIMITFPS, 0) == 1;
        LimitFPSToggle.isOn = isLimited;
        SetFPSLimit(isLimited);

        LimitFPSToggle.onValueChanged.AddListener(SetFPSLimit);
    }

    public void SetFPSLimit(bool isLimited)
    {
        // -1 removes the cap and leaves the rate to the platform default.
        Application.targetFrameRate = isLimited ? 60 : -1;

        PlayerPrefs.SetInt(PREF_LIMITFPS, isLimited ? 1 : 0);
        PlayerPrefs.Save();

        Debug.Log($"FPS {(isLimited ? "Limited to 60" : "Limit removed")}");
    }

    public void SetupFullscreen()
    {
        // With no saved pref, the current fullscreen state is the default.
        bool isFullscreen = PlayerPrefs.GetInt(PREF_FULLSCREEN, Screen.fullScreen ? 1 : 0) == 1;
        FullscreenOption.isOn = isFullscreen;

        FullscreenOption.onValueChanged.AddListener(SetFullscreen);
        // The listener is already added, but isOn was set before it, so this explicit call is what
        // applies the value.
        SetFullscreen(isFullscreen);
    }

    public void SetFullscreen(bool fullscreen)
    {
        Screen.fullScreen = fullscreen;

        PlayerPrefs.SetInt(PREF_FULLSCREEN, fullscreen ? 1 : 0);
        PlayerPrefs.Save();

        Debug.Log($"Fullscreen {(fullscreen ? "Enabled" : "Disabled")}");
    }
}
