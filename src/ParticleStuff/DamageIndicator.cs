/*
 * Switches a set of health-band indicators on or off whenever the watched GameobjectData reports
 * damage or healing. Each entry is in range while health lies inside its inclusive HPRange,
 * measured in raw points or as a fraction of MaxHealth. Its particle effect plays while in range
 * and stops outside it, and its UnityEvents fire only when that state changes. Data must be
 * assigned before Start subscribes to it, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.Events;

public class DamageIndicator : MonoBehaviour
{
    [System.Serializable]
    public class DamageIndicatorEntry
    {
        public ParticleSystem IndicatorEffect;
        public Vector2 HPRange = new Vector2(0,0);
        public bool IsPercentage = false;
        public UnityEvent OnBecomeActive;
        public UnityEvent OnBecomeInActive;
        public bool isActive;
    }

    public GameobjectData Data;
    public DamageIndicatorEntry[] DamageIndicators;

    void Start()
    {
        Data.OnDamaged += Data_OnDamaged;
        Data.OnHeal += Data_OnHeal;
    }

    private void Data_OnHeal(HealCalculationEventArgs obj)
    {
        UpdateIndicators();
    }

    private void Data_OnDamaged(DamageCalculationEventArgs damageArguments)
    {
        UpdateIndicators();
    }

    void UpdateIndicators()
    {

        for (int i = 0; i < DamageIndicators.Length; i++)
        {

            DamageIndicatorEntry entry = DamageIndicators[i];

            float health = Data.Health;
            if (entry.IsPercentage)
            {
                // For a percentage entry HPRange is a fraction: Health 25 of MaxHealth 100 gives
                // 0.25, which falls inside a range of (0, 0.3).
                health = Data.Health / Data.MaxHealth;
            }

            bool inRange = health >= entry.HPRange.x && health <= entry.HPRange.y;

            if(entry.IsPercentage)
            {
                inRange = health >= entry.HPRange.x && health <= entry.HPRange.y;
            }

            if(inRange)
            {
                if (entry.IndicatorEffect && !entry.IndicatorEffect.isPlaying)
                {
                    entry.IndicatorEffect.Play();
                }

                // isActive remembers the last state, so OnBecomeActive and OnBecomeInActive each
                // fire once per crossing rather than on every update.
                if(!entry.isActive)
                {
                    entry.isActive = true;
                    entry.OnBecomeActive.Invoke();
                }

            }
            else
            {
                if (entry.IndicatorEffect)
                {
                    entry.IndicatorEffect.Stop();
                }

                if (entry.isActive)
                {
                    entry.isActive = false;
                    entry.OnBecomeInActive.Invoke();
                }
            }
        }
    }

    private void OnDestroy()
    {
        Data.OnDamaged -= Data_OnDamaged;
        Data.OnHeal -= Data_OnHeal;
    }
}
