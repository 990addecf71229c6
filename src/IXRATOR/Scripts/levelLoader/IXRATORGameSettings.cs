/*
 * Awake copies each field into the shared GamePlayStatics.Settings, overwriting what was there, so
 * code reading those settings later in the scene sees this object's values; LevelList is handed
 * over as the same list, so later edits to it show through the settings.
 */
using Sollevik.MasterScene;
using System.Collections.Generic;
using UnityEngine;

// The game's level settings: fills GamePlayStatics.Settings from its inspector values when the game starts.
public class IXRATORGameSettings : MonoBehaviour
{
    public enum PCGQuality
    {
        Low,
        Medium,
        High
    }

    public List<MasterScene_Selector> LevelList = new List<MasterScene_Selector>();
    public MasterScene_Selector WinScene;
    public bool UseLevelQueue;
    public bool UseRandomLevels;
    public PCGQuality Quality = PCGQuality.Medium;

    private void Awake()
    {
        GamePlayStatics.Settings.LevelList = LevelList;
        GamePlayStatics.Settings.WinScene = WinScene;
        GamePlayStatics.Settings.UseLevelQueue = UseLevelQueue;
        GamePlayStatics.Settings.UseRandomLevels = UseRandomLevels;
        GamePlayStatics.Settings.PCGQuality = Quality;
    }
}
