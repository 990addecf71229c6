/*
 * Switches its own GameObject on or off according to whether one named modifier passes a
 * comparison with TargetModifier, optionally inverted. ProceduralAbility gathers these entries
 * including inactive ones, so a hidden object can be turned back on by a later call.
 */
using System;
using UnityEngine;

public class ProceduralAbility_Enable : MonoBehaviour, IProceduralAbilityEntry
{
    public enum ConditionalOperator { EqualTo, NotEqualTo, LessThan, GreaterThan, LessThanOrEqualTo, GreaterThanOrEqualTo }
    public string KEY;
    public float TargetModifier;
    public ConditionalOperator CompareMode;
    public bool Invert = false;
    public void ModifyAbility(string key, float modifier)
    {
        // Calls for other keys leave the active state as it was.
        if (KEY != key)
            return;
        bool status = false;
        switch (CompareMode)
        {
            case ConditionalOperator.EqualTo:
                // This is exact float equality, so a value that only nearly equals TargetModifier
                // fails the test.
                status = modifier.Equals(TargetModifier);
                break;
            case ConditionalOperator.NotEqualTo:
                status = !modifier.Equals(TargetModifier);
                break;
            case ConditionalOperator.LessThan:
                status = modifier < TargetModifier;
                break;
            case ConditionalOperator.GreaterThan:
                status = modifier > TargetModifier;
                break;
            case ConditionalOperator.LessThanOrEqualTo:
                status = modifier <= TargetModifier;
                break;
            case ConditionalOperator.GreaterThanOrEqualTo:
                status = modifier >= TargetModifier;
                break;
        }
        // Example: GreaterThan with target 2 and modifier 3 gives true. Invert then flips it, so
        // the object is hidden.
        if (Invert)
            status = !status;
        gameObject.SetActive(status);
    }
}
