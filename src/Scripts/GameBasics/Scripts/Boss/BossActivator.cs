/*
 * Spawns a boss, links it to the HUD's boss bar and name, and reports its death. SpawnBoss either
 * clones BossTemplate at this transform as a child or, with NoInstantiation, uses the template
 * object itself. ActivateBoss spawns on demand, turns on the boss's AI and hooks its kill event.
 * While a boss is held, Update shows its health fraction; the kill handler and OnDisable hide
 * those HUD parts.
 */
using PritaRel.UISystem;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace PritaRel.Basics
{
    public class BossActivator : MonoBehaviour
    {
        public string BossName;
        public GameobjectData BossTemplate;
        public bool NoInstantiation;

        GameobjectData CurrentBoss;
        public UnityEvent OnBossKilled;

        public void SpawnBoss()
        {
            if (NoInstantiation)
            {
                CurrentBoss = BossTemplate;
                return;
            }

            var boss = Instantiate(BossTemplate);
            CurrentBoss = boss.gameObject.GetComponent<GameobjectData>();
            CurrentBoss.transform.position = transform.position;
            CurrentBoss.transform.rotation = transform.rotation;
            CurrentBoss.transform.SetParent(transform);
        }

        public void ActivateBoss()
        {
            if (!CurrentBoss)
            {
                SpawnBoss();
            }
            CurrentBoss.GetComponent<EnemyAI>().AIActive(true);
            CurrentBoss.OnKilled.AddListener(() =>
            {
                OnBossKilled.Invoke();
                HUD.GetSingleton.Bossbar.gameObject.SetActive(false);
                HUD.GetSingleton.BossName.gameObject.SetActive(false);
                // Clearing the boss stops Update from showing the bar again.
                CurrentBoss = null;
            });
        }

        private void Update()
        {
            if (CurrentBoss)
            {
                float currentHealth = CurrentBoss.Health;
                float maxHealth = CurrentBoss.MaxHealth;

                // Example: 30 of 120 health shows as 0.25 on the bar.
                float healthRatio = currentHealth / maxHealth;

                HUD.GetSingleton.Bossbar.value = healthRatio;
                HUD.GetSingleton.BossName.text = BossName;

                HUD.GetSingleton.Bossbar.gameObject.SetActive(true);
                HUD.GetSingleton.BossName.gameObject.SetActive(true);
            }
        }

        private void OnDisable()
        {
            if (HUD.GetSingleton == null)
            {
                return;
            }

            HUD.GetSingleton.Bossbar.gameObject.SetActive(false);
            HUD.GetSingleton.BossName.gameObject.SetActive(false);
        }
    }
}
