/*
 * Moves play to the next scene, chosen from a fixed selector, a random-level rotation or an
 * ordered level queue. ChangeScene saves the current player's equipment, sets the HUD loading flag
 * and mutes audio before switching, and FinishedLoading clears that flag. The static currentLevel
 * is shared by all teleporters. Setting Debug_ChangeScene in the inspector triggers a scene change
 * from OnDrawGizmos.
 */
using Sollevik.MasterScene;
using System;
using UnityEngine;

public class HODLTeleporter : MonoBehaviour
{
    static int currentLevel=-1;

    public bool UseNextScene = false;
    public MasterScene_Selector nextScene;
    public void HidePlayer()
    {
        if(GamePlayStatics.CurrentPlayer)
        {
            GamePlayStatics.CurrentPlayer.gameObject.SetActive(false);
        }
    }

    public bool Debug_ChangeScene = false;

    private void OnDrawGizmos()
    {
        if(Debug_ChangeScene)
        {
            // Clearing the flag first makes the toggle a one-shot trigger, so the scene changes
            // once instead of on every gizmo draw.
            Debug_ChangeScene = false;
            ChangeScene();
        }
    }
    public void ChangeScene()
    {
        if(GamePlayStatics.CurrentPlayer)
        {
            GamePlayStatics.CurrentPlayer.SaveEquipment();
        }
        HUD.GetSingleton.IsLoading = true;
        GamePlayStatics.AudioManager.MuteSmooth();
        if (UseNextScene)
        {
            MasterScene_Manager._Instance._ChangeScene(nextScene);
        }
        else
        {
            if (GamePlayStatics.Settings.UseRandomLevels)
            {
                GamePlayStatics.Settings.CompletedLevels++;
                GamePlayStatics.Settings.DifficultySettings.Difficulty++;
                HODLAntiCheat.AddDivine(9, 8, 1);
                // The modulo wraps the rotation: with 3 levels and CompletedLevels at 4 after the
                // increment, index 1 is loaded.
                int l = GamePlayStatics.Settings.CompletedLevels % GamePlayStatics.Settings.LevelList.Count;
                MasterScene_Selector nextlevel = GamePlayStatics.Settings.LevelList[l];
                currentLevel = l;
                MasterScene_Manager._Instance._ChangeScene(nextlevel);
            }
            else
            {
                if (GamePlayStatics.Settings.UseLevelQueue)
                {
                    // The queue loads the level at the current CompletedLevels index and then
                    // advances it; once every level is done, the counter resets to 0 and WinScene
                    // loads.
                    if(GamePlayStatics.Settings.CompletedLevels < GamePlayStatics.Settings.LevelList.Count)
                    {
                        MasterScene_Manager._Instance._ChangeScene(GamePlayStatics.Settings.LevelList[GamePlayStatics.Settings.CompletedLevels]);
                        GamePlayStatics.Settings.CompletedLevels++;
                    }
                    else
                    {
                        GamePlayStatics.Settings.CompletedLevels = 0;
                        MasterScene_Manager._Instance._ChangeScene(GamePlayStatics.Settings.WinScene);
                    }
                }
            }
        }

    }


    public void FinishedLoading()
    {
        HUD.GetSingleton.IsLoading = false;
    }

}
