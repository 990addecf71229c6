using System;
using System.Collections.Generic;
using Sollevik;

/// <summary>
/// This class contains all the informations needed to reconstruct the world.
/// </summary>
[Serializable]
public class SaveGame
{
    /// <summary>
    /// The selected save is static, so SaveSystem and every scene share it.
    /// </summary>
    private static SaveGame currentsavegame;
    public static SaveGame CurrentSaveGame { get => currentsavegame; set => currentsavegame = value; }
    public int ID;
    public float Seconds;
    public int Minutes;
    public int Hours;


    /// <summary>
    /// Save Informations, which can get accessed by Instance Id
    /// </summary>
    public Dictionary<String, Dictionary<String, object>> SaveInformation;
    /// <summary>
    /// SaveInformation is keyed by the ID string of each SaveableBehaviour and holds that
    /// behaviour's own data. Play time starts at zero.
    /// </summary>
    public SaveGame()
    {
        SaveInformation = new Dictionary<String, Dictionary<String, object>>();
        Seconds = 0;
        Minutes = 0;
        Hours = 0;
        

    }   
}
