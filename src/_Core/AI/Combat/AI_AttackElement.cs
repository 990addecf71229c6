/*
 * Runs one step of an attack sequence in three phases, OnStartAttack, OnAttack and OnEndAttack,
 * each an enumerator that the caller steps by hand with MoveNext. Every enumerator here yields a
 * non-null YieldInstruction while busy and null once done, and callers stop stepping when Current
 * is null. Waits are counted down by Time.fixedDeltaTime per step, so they last their set seconds
 * only when stepped once per physics tick. OnAttack fires its timed events, then runs the Attacks
 * and Spells patterns either in order, all at once, or one picked at random.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AI_AttackElement : MonoBehaviour
{
    /// <summary>
    /// When set, OnEndAttack marks the element Inactive, and the sequence skips inactive elements.
    /// </summary>
    public bool OnceOnly;
    public bool Inactive;

    [SerializeField]
    public TimedEvent[] StartEvents = new TimedEvent[0];
    [SerializeField]
    public TimedEvent[] AttackEvents = new TimedEvent[0];
    [SerializeField]
    public TimedEvent[] EndEvents = new TimedEvent[0];

    [SerializeField]
    public AI_AttackElementPattern[] Attacks;
    [SerializeField]
    public AI_SpellElementPattern[] Spells;

    ShipController ship;

    /// <summary>
    /// Chooses which of the three attack coroutines OnAttack runs.
    /// </summary>
    public enum AttackActivationPattern
    {
        Order, Parallel, Random, 
    }

    public AttackActivationPattern ActivationPattern;

    void Start()
    {
        ship = GetComponentInParent<ShipController>();
    }

    internal virtual IEnumerator OnStartAttack()
    {
        for (int i = 0; i < StartEvents.Length; i++)
        {
            StartEvents[i].Event.Invoke();
            float time = StartEvents[i].TImeUntilNextEvent;
            // With 0.1 seconds and a 0.02 fixed step this yields five times. A wait of 0 or less
            // yields none.
            while (time > 0)
            {
                time -= Time.fixedDeltaTime;
                yield return new YieldInstruction();
            }

        }

        // Null tells the stepping caller that the phase is finished.
        yield return null;
    }

    internal virtual IEnumerator OnAttack()
    {
        for (int i = 0; i < AttackEvents.Length; i++)
        {
            AttackEvents[i].Event.Invoke();
            float time = AttackEvents[i].TImeUntilNextEvent;
            while (time > 0)
            {
                time -= Time.fixedDeltaTime;
                yield return new YieldInstruction();
            }
        }

        switch (ActivationPattern)
        {
            case AttackActivationPattern.Order:
                {
                    var attack = OrderedAttack();
                    // Forwards the nested enumerator one step for each step of this one, and ends
                    // when it reports null. The other two cases work the same way.
                    while (true)
                    {
                        attack.MoveNext();
                        if (attack.Current == null)
                            break;
                        yield return new YieldInstruction();
                    }
                }
                break;
            case AttackActivationPattern.Parallel:
                {
                    var attack = ParallelAttack();
                    while (true)
                    {
                        attack.MoveNext();
                        if (attack.Current == null)
                            break;
                        yield return new YieldInstruction();
                    }
                }
                break;
            case AttackActivationPattern.Random:
                {
                    var attack = RandomAttack();
                    while (true)
                    {
                        attack.MoveNext();
                        if (attack.Current == null)
                            break;
                        yield return new YieldInstruction();
                    }
                }
                break;
            default:
                break;
        }
        
        yield return null;
    }

    internal virtual IEnumerator OnEndAttack()
    {
        for (int i = 0; i < EndEvents.Length; i++)
        {
            EndEvents[i].Event.Invoke();
            float time = EndEvents[i].TImeUntilNextEvent;
            while (time > 0)
            {
                time -= Time.fixedDeltaTime;
                yield return new YieldInstruction();
            }
        }

        if (OnceOnly)
        {
            Inactive = true;
        }

        yield return null;
    }

    /// <summary>
    /// Casts one random spell pattern, if any, and waits out its duration. Then it runs one random
    /// attack pattern for a random duration, firing it each time a random interval runs out.
    /// </summary>
    public IEnumerator RandomAttack()
    {
        float duration;

        if (Spells.Length > 0) //Spell activation
        {
            AI_SpellElementPattern spell = Spells[Random.Range(0, Spells.Length)];
            // Returns 0 when no spell entry went off. That still costs one step, because the check
            // comes after the yield.
            duration = spell.ActivateSpell(ship);

            while (true)
            {
                duration -= Time.fixedDeltaTime;
                yield return new YieldInstruction();

                if (duration < 0)
                {
                    break;
                }
            }

            spell.DeactivateSpell(ship);
        }
        
        if (Attacks.Length > 0)//Attack activation
        {
            AI_AttackElementPattern pat = Attacks[Random.Range(0, Attacks.Length)];

            // Random.Range on floats includes both ends. x is the minimum and y the maximum.
            duration = Random.Range(pat.Duration_MinMax.x, pat.Duration_MinMax.y);
            float frequency = Random.Range(pat.ActivationFrequency_MinMax.x, pat.ActivationFrequency_MinMax.y);

            while (true)
            {
                // The first firing comes only after the first sampled interval. For example, with
                // an interval of 0.7 and a duration of 2.4 seconds, it fires at about 0.7 and then
                // after each new interval until 2.4 has passed.
                if (frequency < 0)
                {
                    pat.ActivateAttack(ship);
                    frequency = Random.Range(pat.ActivationFrequency_MinMax.x, pat.ActivationFrequency_MinMax.y);
                }

                frequency -= Time.fixedDeltaTime;
                duration -= Time.fixedDeltaTime;
                yield return new YieldInstruction();
                if (duration < 0)
                {
                    Debug.Log("Next Attack");
                    break;
                }
            }

            // Adds one extra step before reporting done.
            yield return new YieldInstruction();
        }


        yield return null;
    }

    /// <summary>
    /// Runs every spell pattern in list order, holding each for its returned duration and then
    /// deactivating it. Then it runs every attack pattern in order, each for its own sampled
    /// duration.
    /// </summary>
    public IEnumerator OrderedAttack()
    {  
        for (int i = 0; i < Spells.Length; i++)
        {
            float duration = Spells[i].ActivateSpell(ship);

            while (true)
            {
                duration -= Time.fixedDeltaTime;
                yield return new YieldInstruction();

                if (duration < 0)
                {
                    break;
                }
            }

            Spells[i].DeactivateSpell(ship);
        }

        for (int j = 0; j < Attacks.Length; j++)
        {
            AI_AttackElementPattern pat = Attacks[j];

            float duration = Random.Range(pat.Duration_MinMax.x, pat.Duration_MinMax.y);
            float frequency = Random.Range(pat.ActivationFrequency_MinMax.x, pat.ActivationFrequency_MinMax.y);

            while (true)
            {
                if (frequency < 0)
                {
                    pat.ActivateAttack(ship);
                    frequency = Random.Range(pat.ActivationFrequency_MinMax.x, pat.ActivationFrequency_MinMax.y);
                }

                frequency -= Time.fixedDeltaTime;
                duration -= Time.fixedDeltaTime;
                yield return new YieldInstruction();
                if (duration < 0)
                {
                    Debug.Log("Next Attack");
                    break;
                }
            }

            // Adds a one-step gap between attack patterns.
            yield return new YieldInstruction();
        }

        yield return null;
    }

    /// <summary>
    /// Runs all attack and spell patterns side by side and ends when the longest sampled attack
    /// duration has passed. With no attack patterns, maxduration stays 0 and it ends after one
    /// step.
    /// </summary>
    public IEnumerator ParallelAttack()
    {
        List<float> durations = new List<float>();
        List<float> spelldurations = new List<float>();

        List<float> frequencies = new List<float>();
        List<float> currentFrequencies = new List<float>();

        float maxduration = 0;
        for (int i = 0; i < Attacks.Length; i++)
        {
            float duration = Random.Range(Attacks[i].Duration_MinMax.x, Attacks[i].Duration_MinMax.y);
            durations.Add(duration);
            maxduration = Mathf.Max(maxduration,duration);
            frequencies.Add(Random.Range(Attacks[i].ActivationFrequency_MinMax.x, Attacks[i].ActivationFrequency_MinMax.y));
            // Holds the time since each pattern last fired. A pattern fires once this exceeds its
            // sampled interval, and then both values are reset.
            currentFrequencies.Add(0);
        }

        for (int i = 0; i < Spells.Length; i++)
        {
            // Holds the time left on each spell. Zero or above means counting down; below zero
            // means a cast is due.
            spelldurations.Add(0);
        }

        float currentduration = 0;
        while (true)
        {

            for (int i = 0; i < Attacks.Length; i++)
            {
                // Patterns past their own duration stop firing while longer ones go on.
                if (currentduration > durations[i]) continue;
                if (currentFrequencies[i] > frequencies[i])
                {
                    AI_AttackElementPattern pat = Attacks[i];
                    pat.ActivateAttack(ship);
                    frequencies[i] = Random.Range(pat.ActivationFrequency_MinMax.x, pat.ActivationFrequency_MinMax.y);
                    currentFrequencies[i] = 0;
                }
            }

            for (int i = 0; i < Spells.Length; i++)
            {
                // Starting from 0, the first step counts below zero and calls DeactivateSpell, so
                // the first cast comes on the second step. After that, each spell recasts whenever
                // its duration runs out.
                if (spelldurations[i] < 0)
                {
                    spelldurations[i] = Spells[i].ActivateSpell(ship);
                }
                else
                {
                    spelldurations[i] -= Time.fixedDeltaTime;
                    if (spelldurations[i] < 0)
                    {
                        Spells[i].DeactivateSpell(ship);
                    }
                }
            }

            currentduration += Time.fixedDeltaTime;

            for (int i = 0; i < Attacks.Length; i++)
            {
                currentFrequencies[i] += Time.fixedDeltaTime;
            }

            // Ends all spells together so none stays active after the element.
            if (currentduration > maxduration)
            {
                for (int i = 0; i < Spells.Length; i++)
                {
                    Spells[i].DeactivateSpell(ship);
                }
                break;
            }
            yield return new YieldInstruction();
        }

        yield return null;
    }
}

[System.Serializable]
public class AI_AttackElementPattern
{
    /// <summary>
    /// Seconds between firings, with x the minimum and y the maximum. A new interval is sampled
    /// after each firing.
    /// </summary>
    public Vector2 ActivationFrequency_MinMax;
    public Vector2 Duration_MinMax;
    /// <summary>
    /// Ability names passed to the ship in list order on each firing.
    /// </summary>
    public List<string> AbilitiesToActivate = new List<string>();

    public void ActivateAttack(ShipController ship)
    {
        for (int i = 0; i < AbilitiesToActivate.Count; i++)
        {
            string ability = AbilitiesToActivate[i];
            ship._ActivateAbility(ability);
        }
    }
}

[System.Serializable]
public class AI_SpellElementPattern
{
    [System.Serializable]
    public struct AI_SpellElementPatternEntry
    {
        public string Spell;
        public ItemActivationStyle ActivationStyle;

        [Range(0, 100)]
        public int Probability;

        public bool IsDefense;
    }

    public List<AI_SpellElementPatternEntry> SpellToActivate = new List<AI_SpellElementPatternEntry>();


    public bool AllowMultiCast;

    [Tooltip("Is in Seconds")]
    public Vector2 Duration_MinMax;

    [Range(0, 100)]
    public float CastChance;

    public float CurrentDuration;
    public bool IsActivated;

    public float ActivateSpell(ShipController ship)
    {
        float duration = 0;
        for (int i = 0; i < SpellToActivate.Count; i++)
        {
            // Probability is a percent: 100 always passes, and 30 passes about three times in ten.
            if ((Random.value * 100) > SpellToActivate[i].Probability) continue;

            string spell = SpellToActivate[i].Spell;

            if (SpellToActivate[i].IsDefense)
            {
                ship._RaiseDefense(spell);
            }
            else
                {
                // Spells the ship cannot cast are skipped and set no duration.
                if (!ship.CanCastSpell(spell))
                {
                    continue;
                }
                ship._ActivateSpell(spell, SpellToActivate[i].ActivationStyle);
            }

            // A new duration is drawn for each entry that went off, so with multi-cast the last
            // one wins.
            duration = Random.Range(Duration_MinMax.x, Duration_MinMax.y);
            if (!AllowMultiCast)
                break;
        }

        // Stays 0 when nothing went off.
        CurrentDuration = duration;
        IsActivated = true;
        return duration;
    }

    /// <summary>
    /// Lowers or ends every entry, whether or not it was cast.
    /// </summary>
    public void DeactivateSpell(ShipController ship)
    {
        for (int i = 0; i < SpellToActivate.Count; i++)
        {
            string spell = SpellToActivate[i].Spell;
            if (SpellToActivate[i].IsDefense)
            {
                ship._LowerDefense(spell);
            }
            else
                ship._DeactivateSpell(spell);
        }

        IsActivated = false;
        CurrentDuration = 0;
    }
}
