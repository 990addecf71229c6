/*
 * Plain data classes for run settings, reached through GamePlayStatics.Settings: level selection,
 * completed level count, PCG quality, and a difficulty value that reports each change.
 */
using Sollevik.MasterScene;
using System.Collections.Generic;
using UnityEngine;

public class IXRATORSettings
{
    public MasterScene_Selector WinScene;
    public List<MasterScene_Selector> LevelList = new List<MasterScene_Selector>();

    /// <summary>
    /// Counter of completed levels; it starts at 0 for each new settings instance.
    /// </summary>
    public int CompletedLevels = 0;
    public bool UseLevelQueue;
    public bool UseRandomLevels = false;

    public IXRATORDifficultySettings DifficultySettings = new IXRATORDifficultySettings();

    public IXRATORGameSettings.PCGQuality PCGQuality { get; internal set; }
}

public class IXRATORDifficultySettings
{
    /// <summary>
    /// The difficulty starts at 3 until it is set.
    /// </summary>
    int difficulty = 3;
    public int Difficulty
    {
        get => difficulty;
        // The event fires on every assignment, even when the value does not change.
        set
        {
            difficulty = value;
            OnDifficultyChanged?.Invoke(difficulty);
        }
    }

    public event System.Action<int> OnDifficultyChanged;
}
