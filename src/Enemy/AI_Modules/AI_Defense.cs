/*
 * Reacts to incoming projectiles and damage by raising a defense on the parent ShipController.
 * AIUpdate works through a strict order, and the first branch that applies ends the call: count
 * down a running counter spell, then a running defense spell, then fire a counter spell once
 * enough hits have landed, then count down a raised defense, and finally roll DefenseRate to scan
 * for projectiles heading at this object. Alongside this, ChanceCounter rolls RandomDefenseRate
 * once per second while the module is active. The OnDamaged handler feeds the hit counters whether
 * or not the module is active.
 */
using System.Collections;
using UnityEngine;

public class AI_Defense : AI_Base
{
    /// <summary>
    /// Chance to check if a projectile is nearby and raise defense
    /// </summary>
    [Tooltip("Chance to check if a projectile is nearby and raise defense")]
    [Range(0f, 100f)]
    public float DefenseRate = 0.5f;

    public float DetectorRange;
    public LayerMask BulletMask;

    /// <summary>
    /// Chance to start defending
    /// </summary>
    [Range(0f, 100f)]
    [Tooltip("Chance to start defending")]
    public float RandomDefenseRate = 0f;

    /// <summary>
    /// The defense lasts a number of AIUpdate calls, not seconds. The integer Random.Range excludes
    /// the maximum, so 60 and 120 give 60 to 119 calls.
    /// </summary>
    public int DefenseDurationMin = 60;
    public int DefenseDurationMax = 120;

    [Sollevik.Core.SollevikAttributes.ReadonlyText]
    public int BulletCount;

    public string DefenseAbility;
    public AI_SpellElementPattern DefenseSpell;
    public AI_AttackElementPattern DefenseAttacks;
    int DefenseDuration = 0;
    bool DefenseRaised = false;



    [Header("Counter Attack")]
    public bool UseCounterAttack;
    public bool RequiresRaisedDefense;
    public int HitsUntilCounter = 2;    
    public string CounterAttack;
    public AI_SpellElementPattern CounterSpell;

    /// <summary>
    /// Running totals since AIStart. Only damageHits is reset, when a counter spell fires.
    /// </summary>
    public float damageRecieved;
    public int damageHits;

    public float damageRecievedWhileDefending;
    public int damageHitsWhileDefending;

    /// <summary>
    /// Remaining seconds of the active counter and defense spells, taken from ActivateSpell's
    /// return value and reduced by fixedDeltaTime on each AIUpdate.
    /// </summary>
    float spellcastingduration = 0f;
    float defensespellcastingduration = 0f;

    [HideInInspector]
    public ShipController Ship;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, DetectorRange);
    }
    public override void AIStart()
    {

        Ship = GetComponentInParent<ShipController>();
        // Subscribed once in AIStart, so hits are counted even while the module's criteria fail.
        AI._GameobjectData.OnDamaged += _GameobjectData_OnDamaged;

        damageRecievedWhileDefending = 0f;
        damageHitsWhileDefending = 0;

        damageRecieved = 0f;
        damageHits = 0;


    }

    private void _GameobjectData_OnDamaged(DamageCalculationEventArgs damageArguments)
    {
        if (DefenseRaised)
        {
            damageRecievedWhileDefending += damageArguments.Damage;
            damageHitsWhileDefending += 1;

        }

        damageRecieved += damageArguments.Damage;
        damageHits += 1;
    }

    public override void AIUpdateInit()
    {
        base.AIUpdateInit();
        StartCoroutine(ChanceCounter());
    }

    /// <summary>
    /// Started on each activation and ends on the first one-second check after IsActive turns
    /// false. It only rolls while no timed defense is running. With RandomDefenseRate 5, each check
    /// has a 5% chance.
    /// </summary>
    public IEnumerator ChanceCounter()
    {
        while(IsActive)
        {
            if (DefenseDuration <= 0)
            {

                if (UnityEngine.Random.Range(0f, 100f) < RandomDefenseRate)
                {
                    RaiseDefense();
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }
    public void RaiseDefense()
    {
        DefenseRaised = true;
        Ship._RaiseDefense(DefenseAbility);

        // A new raise replaces any remaining duration rather than adding to it.
        DefenseDuration = Random.Range(DefenseDurationMin, DefenseDurationMax);
    }

    public void LowerDefense()
    {
        DefenseRaised = false;
        Ship._LowerDefense(DefenseAbility);
    }

    /// <summary>
    /// Holds the RandomAttack coroutine, so lowering or stopping the defense can cancel it.
    /// </summary>
    IEnumerator spellRoutine = null;

    public override void AIUpdate()
    {      
        
        // Clears this object's own layer bit from BulletMask so the overlap search does not return
        // its own colliders. For example, on layer 8 bit 256 is removed.
        var maskwithoutEmpty = BulletMask.value & ~(1 << this.gameObject.layer);
        // While a counter spell runs, nothing else is processed. It is deactivated on the call
        // that brings the timer to zero or below.
        if (spellcastingduration > 0f)
        {
            spellcastingduration -= Time.fixedDeltaTime;
            if(spellcastingduration <= 0f)
            {
                CounterSpell.DeactivateSpell(Ship);
            }
            return;
        }
        // Same as above for the defense spell, which also blocks the counter attack and the
        // projectile scan until it ends.
        if(defensespellcastingduration > 0f)
        {
            defensespellcastingduration -= Time.fixedDeltaTime;
            if (defensespellcastingduration <= 0f)
            {
                DefenseSpell.DeactivateSpell(Ship);
            }
            return;
        }
        if (UseCounterAttack)
        {
            // With HitsUntilCounter 2, the second recorded hit triggers the counter spell, and the
            // hit count restarts from zero.
            if (damageHits >= HitsUntilCounter && (DefenseRaised || !RequiresRaisedDefense))
            {
                spellcastingduration = CounterSpell.ActivateSpell(Ship);
                damageHits = 0;
                return;
            }
        }

        // Counts down once per call. Reaching exactly zero lowers the defense and cancels the
        // RandomAttack routine, and every call while the defense is raised skips the scan.
        if (DefenseDuration > 0)
        {
            DefenseDuration -= 1;
            if (DefenseDuration == 0)
            {
                LowerDefense();
                if(spellRoutine != null)
                    StopCoroutine(spellRoutine);
            }

            return;
        }

        // DefenseRate is a percentage against a 0–100 roll, so the default 0.5 scans on about one
        // call in 200.
        if (UnityEngine.Random.Range(0f, 100f) > DefenseRate)
            return;

        



        if (AI.UsePhysics3D)
        {          

            Collider[] colliders = Physics.OverlapSphere(transform.position, DetectorRange, maskwithoutEmpty);
            BulletCount = colliders.Length;
            for (int i = 0; i < colliders.Length; i++)
            {
                BulletScript b = colliders[i].GetComponentInParent<BulletScript>();
                if (b)
                {
                    // In the 3D branch, projectiles owned by this enemy are ignored.
                    if (b.Owner != AI._GameobjectData)
                    {
                        Vector2 dir = colliders[i].transform.right.normalized;

                        Vector2 startPos = colliders[i].transform.position;

                        Debug.DrawLine(startPos, startPos + dir * DetectorRange, Color.blue);

                        // The ray starts 5 units ahead of the projectile along its right axis,
                        // runs 100 units, and hits only this object's layer. A hit means the
                        // projectile is on course toward it.
                        if (Physics.Raycast(startPos + dir * 5f, dir, 100f, 1 << this.gameObject.layer)) 
                        {
                            defensespellcastingduration = DefenseSpell.ActivateSpell(Ship);
                            RaiseDefense();
                            spellRoutine = RandomAttack();
                            StartCoroutine(spellRoutine);
                            break; // raised once for all the projectiles on course
                        }
                    }
                }
            }

        }
        else
        {
            // The 2D branch does the same search but neither checks the projectile owner nor
            // starts RandomAttack.
            var colliders = Physics2D.OverlapCircleAll(transform.position, DetectorRange, maskwithoutEmpty);
            BulletCount = colliders.Length;
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].GetComponentInParent<BulletScript>())
                {
                    Vector2 dir = colliders[i].transform.right.normalized;
                    Vector2 startPos = colliders[i].transform.position;
                    Debug.DrawLine(startPos, startPos + dir * DetectorRange,Color.blue);
                    if (Physics2D.Raycast(startPos + dir * 5f, dir, 100f, 1 << this.gameObject.layer))
                    {
                        defensespellcastingduration = DefenseSpell.ActivateSpell(Ship);
                        RaiseDefense();
                        break; // raised once for all the projectiles on course
                    }
                }
            }
        }
    }
    /// <summary>
    /// Called once when the criteria stop holding. It lowers the defense, ends both spells and
    /// cancels the attack routine, whatever state they were in.
    /// </summary>
    public override void AIUpdateStop()
    {
        LowerDefense();
        DefenseSpell.DeactivateSpell(Ship);
        CounterSpell.DeactivateSpell(Ship);
        if (spellRoutine != null)
            StopCoroutine(spellRoutine);
    }

    /// <summary>
    /// Fires DefenseAttacks at random intervals for a random total time, both drawn from the
    /// pattern's min/max ranges. The timers are reduced by fixedDeltaTime once per frame.
    /// </summary>
    public IEnumerator RandomAttack()
    {
        AI_AttackElementPattern pat = DefenseAttacks;
        float duration = UnityEngine.Random.Range(pat.Duration_MinMax.x, pat.Duration_MinMax.y);
        float frequency = UnityEngine.Random.Range(pat.ActivationFrequency_MinMax.x, pat.ActivationFrequency_MinMax.y);

        do
        {
            // The interval must drop below zero before an attack fires. With a 0.5 s interval and
            // fixedDeltaTime 0.02, that takes about 25 frames.
            if (frequency < 0f)
            {
                pat.ActivateAttack(Ship);
                frequency = UnityEngine.Random.Range(pat.ActivationFrequency_MinMax.x, pat.ActivationFrequency_MinMax.y);
            }

            frequency -= Time.fixedDeltaTime;
            duration -= Time.fixedDeltaTime;
            yield return new YieldInstruction();
        }
        while (!(duration < 0f));

        yield return new YieldInstruction();
    }
}
