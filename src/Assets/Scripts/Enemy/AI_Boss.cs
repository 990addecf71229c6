/*
 * While the enemy's AI is ACTIV, each frame writes its Health/MaxHealth fraction and BossName into
 * the HUD boss bar and shows both. OnDisable hides them again, skipping this when the HUD
 * singleton no longer exists.
 */
using UnityEngine;


public class AI_Boss : AI_Base
{
    public string BossName;

    void Update()
    {

        if (AI.ACTIV)
        {
            float HPFraction = AI._GameobjectData.Health / AI._GameobjectData.MaxHealth;
            HUD.GetSingleton.Bossbar.value = HPFraction;
            HUD.GetSingleton.BossName.text = BossName;

            HUD.GetSingleton.Bossbar.gameObject.SetActive(true);
            HUD.GetSingleton.BossName.gameObject.SetActive(true);


        }

    }

    void OnDisable()
    {
        if (HUD.GetSingleton == null)
            return;
        HUD.GetSingleton.Bossbar.gameObject.SetActive(false);
        HUD.GetSingleton.BossName.gameObject.SetActive(false);
    }
}
