/*
 * Runs one behaviour module for an enemy, gated by the shared EnemyAI on the same object. Each
 * ProcessAIUpdate call checks, in order, the global enable flag, the AI's ACTIV flag, the
 * supervisor's ACTIV flag, optional line of sight, and then the priority and health criteria. On
 * the first passing call after a stop it sets IsActive and calls AIUpdateInit once, then calls
 * AIUpdate on every passing call. The first failing call after an active phase calls AIUpdateStop
 * and rearms init. Start must run first, because every check reads AI.
 */
using UnityEngine;
using Sollevik.Core.Math;

/// <summary>
/// Each Enemy gets an AI. Is uses all AIModules attached to it and on the same gameobject. It also provides general information
/// </summary>
[RequireComponent(typeof(EnemyAI))]
public class AI_Base : MonoBehaviour
{
    [Header("Base Parameters")]
    public bool IsActive = false;
    public AI_Priority RequiredPriority;
    public AI_Priority AlternatePriority = AI_Priority.None;
    public AI_HPState RequiredHealthState;
    public bool OneTimeHealthRequirement = false;
    public bool OneTimeStateRequirement = false;

    public bool RequiresUnobstruction = false;

    protected EnemyAI AI;

    void Start()
    {
        AI = GetComponent<EnemyAI>();
        AIStart();
    }
    /// <summary>
    /// True whenever the module is not running, so the next passing call runs AIUpdateInit exactly
    /// once before AIUpdate.
    /// </summary>
    bool init = true;
    public void ProcessAIUpdate()
    {
        // These early returns leave IsActive and init untouched, so disabling the AI or its
        // supervisor pauses the module without calling AIUpdateStop.
        if (!EnemyAI._AIEnabled)
            return;
        if (!AI.ACTIV)
            return;

        if (AI._Supervisor && !AI._Supervisor.ACTIV)
            return;

        if (RequiresUnobstruction)
        {
            if (!AI.TargetUnObstructed)
                return;
        }
        if (CriteriaValid())
        {
            IsActive = true;
            if (init)
            {
                init = false;
                AIUpdateInit();
            }
            // One-time requirements latch after the first passing call: Permanent always satisfies
            // the priority test and Ignore always satisfies the health test, so later changes to
            // AI._Priority or health no longer stop the module.
            if (OneTimeStateRequirement)
                RequiredPriority = AI_Priority.Permanent;
            if (OneTimeHealthRequirement)
                RequiredHealthState = AI_HPState.Ignore;
            AIUpdate();


        }
        else
        {
            // AIUpdateStop runs only on the transition from active to inactive, not on every
            // failing call.
            if (IsActive)
                AIUpdateStop();
            IsActive = false;
            init = true;
        }

    }
    public bool CriteriaValid()
    {
        if (RequiredPriority == AI_Priority.AlwaysActive)
            return true;
        if (RequiredPriority == AI_Priority.AlwaysInactive)
            return false;

        // Permanent passes regardless of the AI's current priority. Any other value must match
        // AI._Priority exactly, unless AlternatePriority is set and matches instead.
        bool AIPriorityCriteria = AI._Priority == RequiredPriority || RequiredPriority == AI_Priority.Permanent;

        if(AlternatePriority != AI_Priority.None)
        {
            if (AI._Priority == AlternatePriority)
                AIPriorityCriteria = true;
        }

        // Both tests must hold: a matching priority with the wrong health state still returns
        // false.
        bool AIHPCriteria = (RequiredHealthState == AI_HPState.Ignore || RequiredHealthState == AI._HealthStatus);

        return AIPriorityCriteria && AIHPCriteria;
    }

    public virtual void AIStart() { }

    public virtual void AIUpdate() { }

    public virtual void AILateUpdate() { }

    public virtual void AIUpdateInit() { }
    public virtual void AIUpdateStop() { }

    [Space]
    public float SpeedMultiplicator = 1f;

    public void SetPriority(AI_Priority prioity)
    {
        RequiredPriority = prioity;
    }
    public void SetSpeedMultiplier(float speed)
    {
        SpeedMultiplicator = speed;
    }
}
