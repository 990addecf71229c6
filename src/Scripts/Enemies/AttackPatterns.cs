/*
 * Serializable attack scheduler that is ticked by calling Attack once per tick. It counts ticks
 * down and, when the wait runs out, picks a Pattern according to Sequence. It then fires each
 * listed ability by name on AttackSystem.Ship, followed by that pattern's OnAttack event.
 * waittime, randtime, sequencenumber and oscilator carry the state between calls. AttackSystem
 * must be assigned before the first pattern fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sollevik.Core.Math;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class AttackPatterns
{
    public List<Pattern> Attacks;
    public SequenceMode Sequence;
    public bool USERANDOMTIME = false;
    public Vector2 RandomWaitTime = new Vector2();
    int sequencenumber;
    public bool ACTIV = true;
    public Color DebugColor = Color.white;
    [HideInInspector]
    public AI_Attack AttackSystem;
    int waittime;
    int randtime = 0;
    bool oscilator;
    public enum SequenceMode
    {
        FOLLOWING,
        RANDOMIZED,
        OSCILATING
    }
    /// <summary>
    /// Abilities are activated in list order, and the UnityEvent runs after all of them.
    /// </summary>
    private void activatepattern(Pattern pat)
    {
        for (int a = 0; a < pat.AbilitiesToActivate.Count; a++)
        {
            string ability = pat.AbilitiesToActivate[a];
            AttackSystem.Ship._ActivateAbility(ability);
        }
        pat.OnAttack.Invoke();

    }
    public void Attack()
    {
        if (!ACTIV)
            return;
        if (Attacks.Count == 0) return;
        // The random pause is rolled in the same call that fires a pattern, so it adds to that
        // pattern's wait. Calls spent in the pause do not count down waittime. The float roll is
        // truncated, so 3.7 gives 3 skipped calls.
        if (USERANDOMTIME)
        {
            if (randtime > 0)
            {
                randtime--;
                return;
            }
            if (waittime <= 0)
            {
                randtime = (int)UnityEngine.Random.Range(RandomWaitTime.x, RandomWaitTime.y);
            }
        }

        switch (Sequence)
        {

            case SequenceMode.FOLLOWING:
                // waittime is also decremented in the firing call, so a TimeForNextSequence of 10
                // fires on calls 0, 10, 20 and so on. A value of 0 or 1 fires on every call.
                if (waittime <= 0)
                {
                    activatepattern(Attacks[sequencenumber]);

                    waittime = Attacks[sequencenumber].TimeForNextSequence;
                    sequencenumber++;
                    if (sequencenumber >= Attacks.Count)
                        sequencenumber = 0;
                }
                waittime--;
                break;
            case SequenceMode.RANDOMIZED:
                if (waittime <= 0)
                {
                    int seq = UnityEngine.Random.Range(0, Attacks.Count);
                    activatepattern(Attacks[seq]);
                    waittime = Attacks[seq].TimeForNextSequence;
                }
                waittime--;
                break;
            // Bounces through the list starting at index 1, without repeating the ends: with three
            // patterns it fires 1, 2, 1, 0, 1, 2. With one pattern, every other firing step lands
            // outside the list and fires nothing.
            case SequenceMode.OSCILATING:
                if (waittime <= 0)
                {
                    if (sequencenumber >= Attacks.Count - 1)
                        oscilator = true;
                    if (sequencenumber <= 0)
                        oscilator = false;
                    if (oscilator)
                        sequencenumber--;
                    else
                        sequencenumber++;
                    if (sequencenumber < Attacks.Count && sequencenumber >= 0)
                    {
                        activatepattern(Attacks[sequencenumber]);
                        waittime = Attacks[sequencenumber].TimeForNextSequence;
                    }
                }
                waittime--;
                break;
        }
    }
    public void OnDrawGizmosSelected()
    {
        if (Attacks == null) return;
        foreach (Pattern pat in Attacks)
        {
            foreach (string k in pat.AbilitiesToActivate)
            {
            }
        }
    }
    private void OnValidate()
    {
        foreach (Pattern pat in Attacks)
        {
            for (int a = 0; a < pat.AbilitiesToActivate.Count; a++)
            {
            }
        }
    }
}
[System.Serializable]
public class Pattern
{
    public float DebugRadius = 2;
    /// <summary>
    /// Counted in Attack calls, not seconds.
    /// </summary>
    public int TimeForNextSequence = 10;
    public UnityEvent OnAttack;
    public List<string> AbilitiesToActivate = new List<string>();
}
