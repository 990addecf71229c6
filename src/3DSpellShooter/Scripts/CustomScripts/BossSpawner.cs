/*
 * Spawns or adopts one boss per spawner and drives the HUD boss bar for it. SpawnBoss either
 * reuses the template in place or clones it as a child at the spawner's position and rotation.
 * ActivateBoss and MakeBossVisible create the boss on first use, so neither needs SpawnBoss called
 * first. While a boss is active and alive, Update writes its health fraction and name to the HUD
 * every frame. The kill listener and OnDisable hide both HUD elements again.
 */
using Sollevik.Core.SollevikAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/*
 * This script needs to be on the spawn object level manager to create boss objects
 * Will display bar on HUD when activate is called
 * Will hide bar on HUD once the boss is killed
 */

public class BossSpawner : MonoBehaviour
{
    public string BossName;

    public BossObject BossTemplate;


    /// <summary>
    /// When set, the template object already placed in the scene is used as the boss itself, and
    /// nothing is cloned.
    /// </summary>
    public bool NoInstantiation;

    /// <summary>
    /// Health source for the HUD bar; it is cleared on the kill event, which stops Update from
    /// showing the bar again.
    /// </summary>
    GameobjectData CurrentBoss;

    BossObject boss;

    public UnityEvent OnBossKilled;

    public void SpawnBoss()
    {
        // Without a template there is nothing to spawn, and boss stays null.
        if (!BossTemplate)
        {
            return;
        }

        if (NoInstantiation)
        {
            CurrentBoss = BossTemplate.Boss;
            boss = BossTemplate;
            return;
        }

        boss = Instantiate(BossTemplate);
        // The clone takes the spawner's pose before it is parented, so its world placement matches
        // the spawner.
        boss.transform.position = transform.position;
        boss.transform.rotation = transform.rotation;
        boss.transform.SetParent(transform);

        CurrentBoss = boss.Boss;

    }

    public void ActivateBoss()
    {
        if (!BossTemplate)
        {
            return;
        }

        // The boss is created lazily, so activation also works when SpawnBoss was never called.
        if (!boss)
        {
            SpawnBoss();
            
        }
        boss.ActivateBoss();
        
        // A new listener is added on each call; it reports the kill, hides the HUD bar and name,
        // and clears CurrentBoss.
        CurrentBoss.OnKilled.AddListener(() =>
        {
            OnBossKilled.Invoke();
            HUD.GetSingleton.Bossbar.gameObject.SetActive(false);
            HUD.GetSingleton.BossName.gameObject.SetActive(false);
            CurrentBoss = null;
        });
    }

    public void MakeBossVisible()
    {
        if (!BossTemplate)
        {
            return;
        }

        if (!boss)
        {
            SpawnBoss();
        }
        boss.Boss.gameObject.SetActive(true);
    }

    private void Update()
    {
        // The HUD is only written while a boss object exists and its BossObject has been
        // activated, so a spawned but idle boss shows no bar.
        if(CurrentBoss && boss.isActivated)
        {
            float perc = CurrentBoss.Health / CurrentBoss.MaxHealth;
            HUD.GetSingleton.Bossbar.value = perc;
            HUD.GetSingleton.BossName.text = BossName;

            HUD.GetSingleton.Bossbar.gameObject.SetActive(true);
            HUD.GetSingleton.BossName.gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        // The HUD singleton can already be gone during teardown, so the HUD is only touched when
        // it still exists.
        if (HUD.GetSingleton == null)
            return;
        HUD.GetSingleton.Bossbar.gameObject.SetActive(false);
        HUD.GetSingleton.BossName.gameObject.SetActive(false);
    }
}
