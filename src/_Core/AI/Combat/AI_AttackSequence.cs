/*
 * Cycles through the AI_AttackElement components among its children. It runs each active element's
 * start, attack and end phases to completion before moving on, either in list order or at random.
 * The enumerator is stepped by hand from outside, yields while the phases are busy, and never
 * finishes. StopAttacks ends the spells of every element.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;

public class AI_AttackSequence : MonoBehaviour
{
    /// <summary>
    /// Filled once in Start. It needs at least one element, since the selection is used both as an
    /// index and in a modulo.
    /// </summary>
    List<AI_AttackElement> AttackElements;
    public bool Randomized;
    ShipController ship;

    void Start()
    {
        ship = GetComponentInParent<ShipController>();
        AttackElements = new List<AI_AttackElement>();
        AttackElements.AddRange(GetComponentsInChildren<AI_AttackElement>());
    }

   public IEnumerator AttackSequence()
    {
        // The first MoveNext only reaches this yield; elements are read from the second step on.
        yield return null;
        
        int selection =0;

        if (Randomized)
        {
            selection = Random.Range(0, AttackElements.Count);
        }

        while (true)
        {
            // Inactive elements, such as OnceOnly ones that have already run, are skipped and cost
            // only the wait below.
            if (!AttackElements[selection].Inactive)
            {
                var startAttack = AttackElements[selection].OnStartAttack();

                while (true)
                {

                    startAttack.MoveNext();
                    if (startAttack.Current == null)
                        break;
                    yield return null;
                }

                var attack = AttackElements[selection].OnAttack();

                while (true)
                {
                    attack.MoveNext();
                    if (attack.Current == null)
                        break;
                    yield return null;
                }

                var endAttack = AttackElements[selection].OnEndAttack();

                while (true)
                {
                    endAttack.MoveNext();
                    if (endAttack.Current == null)
                        break;
                    yield return null;
                }
            }
       
            // In order, three elements go 0, 1, 2, 0. When randomized, the increment is replaced
            // by a fresh random pick, which may repeat the same element.
            selection++;

            if (Randomized)
            {
                selection = Random.Range(0, AttackElements.Count);
            }
            selection %= AttackElements.Count;
            yield return new WaitForFixedUpdate();
        }
    }

    public void StopAttacks()
    {
        for (int i = 0; i < AttackElements.Count; i++)
        {
            var spells = AttackElements[i].Spells;
            // Only spells are ended; attack patterns keep no running state.
            foreach (var item in spells)
            {
                item.DeactivateSpell(ship);
            }
        }
    }
}
