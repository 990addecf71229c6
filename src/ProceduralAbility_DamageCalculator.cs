/*
 * Scales a base damage value by weighted modifiers and writes the result into damage zones.
 * ModifyAbility builds the multiplier from the incoming key/value table, stores CurrentDamage and
 * copies it into each zone, refreshing Zones from the children first when FetchZones is set.
 * OnValidate fills the read-only prediction fields for the inspector.
 */
using System.Collections.Generic;
using SollevikStatistics.JsonScript.StatisticsData;
using UnityEngine;

public class ProceduralAbility_DamageCalculator : MonoBehaviour, IProceduralAbility
{
    public bool FetchZones;
    public float BaseDamage;

    [Sollevik.Core.SollevikAttributes.ReadonlyText]
    public float CurrentDamage;
    [Sollevik.Core.SollevikAttributes.ReadonlyText]
    public float CurrentDamageMultiplier;
    [Sollevik.Core.SollevikAttributes.ReadonlyText]
    public float PredictedValueMultiplier;
    [Sollevik.Core.SollevikAttributes.ReadonlyText]
    public float PredictedMaximumValue;



    public List<ProceduralAbilityModifier> DamageModifiers;

    public DamageZone[] Zones = new DamageZone[0];
    public float PredictionValue = 5;

    public void ModifyAbility(Dictionary<string, float> modifiers)
    {
        // The multiplier is additive from 1, so with no matching keys the damage equals
        // BaseDamage. A key absent from the table leaves modifierVal at 0. Example: BaseDamage 10,
        // one modifier with Multiplier 0.2 and value 5 gives 1 + 1 = 2, so the damage is 20.
        CurrentDamageMultiplier = 1;
        for (int i = 0; i < DamageModifiers.Count; i++)
        {
            float modifierVal = 0;
            modifiers.TryGetValue(DamageModifiers[i].Key, out modifierVal);

            CurrentDamageMultiplier += DamageModifiers[i].Multiplier * modifierVal;

        }
        CurrentDamage = (BaseDamage) * CurrentDamageMultiplier;

        if (FetchZones)
            Zones = GetComponentsInChildren<DamageZone>();

        for (int i = 0; i < Zones.Length; i++)
        {
            Zones[i].Damage = CurrentDamage;
        }

    }

    public void OnValidate()
    {
        PredictedValueMultiplier = 1;
        for (int i = 0; i < DamageModifiers.Count; i++)
        {
            PredictedValueMultiplier += DamageModifiers[i].Multiplier * PredictionValue;

        }

        // This assumes every modifier key receives PredictionValue.
        PredictedMaximumValue = PredictedValueMultiplier * BaseDamage;
    }
}
