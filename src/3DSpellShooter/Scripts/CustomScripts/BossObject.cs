using Sollevik.Core.SollevikAttributes;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
/*
 * This script has to be attached to each generated boss object by the PCG
 * 
 * Attach to children object that contain prefabs or editor created enemy AIs to disable them on Level load
 * 
 */
public class BossObject : MonoBehaviour
{
    public GameobjectData Boss;
    public UnityEvent OnActivateBoss;
    public UnityEvent OnBossKilled;
    public bool activateAllAIs;

    public bool startDisabled;
    public bool isActivated;

    List<EnemyAI> EnemyAIElements = new List<EnemyAI>();

    private void Start()
    {
        EnemyAIElements = new List<EnemyAI>(GetComponentsInChildren<EnemyAI>());
        for (int i = 0; i < EnemyAIElements.Count; i++)
        {
            // Start can run after ActivateBoss; then the list was empty when ActivateBoss looped
            // over it, so the AIs get their state here.
            EnemyAIElements[i].AIActive(isActivated && activateAllAIs); // activated by its spawner before this Start: as ActivateBoss leaves them
        }

        // The event is static, so OnDestroy must unsubscribe, or the handler would outlive this
        // object.
        IXRATORGameSystemController.OnLevelStarted += IXRATORGameSystemController_OnLevelStarted;
    }

    private void IXRATORGameSystemController_OnLevelStarted()
    {
        if (startDisabled)
        {
            Boss.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same effect as the level-start handler, for callers that prepare the boss without waiting
    /// for that event.
    /// </summary>
    public void PrepareBoss()
    {
        if (startDisabled)
        {
            Boss.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Healing runs before SetActive, so the boss is never visible with health left over from an
    /// earlier fight.
    /// </summary>
    public void ActivateBoss()
    {
        isActivated = true;
        Boss._HealFull();
        Boss.gameObject.SetActive(true);
        // The AIs are only switched on here when activateAllAIs is set; otherwise they keep the
        // state Start gave them.
        if (activateAllAIs)
        {
            for (int i = 0; i < EnemyAIElements.Count; i++)
            {
                EnemyAIElements[i].AIActive(true);
            }
        }
        BossInitialisator init = Boss.GetComponentInChildren<BossInitialisator>();
        if (init)
        {
            init.InitializeBoss();
        }

        OnActivateBoss.Invoke();
    }

    private void OnDestroy()
    {
        IXRATORGameSystemController.OnLevelStarted -= IXRATORGameSystemController_OnLevelStarted;
    }
}
