/*
 * Multiplies existing values on target objects by a product of modifiers. The two ModifyAbility
 * overloads (string keys via Modifiers, typed keys via TypedModifiers) compute CurrentValue as
 * that product, and _ApplyEntries scales the targets' current fields or uniform scale by it and
 * passes it to the Scalers. OnValidate counts the reachable fields and computes a predicted
 * product. It then runs _PredictEntries, which reads live field values to fill
 * PredictedFieldValues.
 */
using System;
using System.Collections.Generic;
using SollevikStatistics.JsonScript.StatisticsData;
using UnityEngine;

public class ProceduralAbility_DataMultiplier : MonoBehaviour, IProceduralAbility, IProceduralAbility2
{
    public ProceduralDataScaler[] Scalers;
    public GameObject[] Targets = new GameObject[0];
    public string FieldKey;
    [Sollevik.Core.SollevikAttributes.ReadonlyText]
    public int ValidFields;

    [Sollevik.Core.SollevikAttributes.ReadonlyText]
    public float CurrentValue;
    [Sollevik.Core.SollevikAttributes.ReadonlyText]
    public float CurrentValueMultiplier;
    [Sollevik.Core.SollevikAttributes.ReadonlyText]
    public float PredictedValueMultiplier;
    [Sollevik.Core.SollevikAttributes.ReadonlyText]
    public float PredictedMaximumValue;
    public float PredictionValue = 5;


    public List<ProceduralAbilityModifier> Modifiers;
    public List<TypedProceduralAbilityModifier> TypedModifiers;

    /// <summary>
    /// Filled by _PredictEntries with one item per "localScale" target or per float field found.
    /// </summary>
    public List<float> PredictedFieldValues;
    public void ModifyAbility(Dictionary<string, float> modifiers)
    {
         // The multiplier is a product starting at 1. A key missing from the table is skipped, but
         // a key present with value 0 makes the whole product 0. Example: factors 0.5×4 = 2 and
         // 1.5×2 = 3 give 6.
         CurrentValueMultiplier = 1;

        for (int i = 0; i < Modifiers.Count; i++)
        {
            float modifierVal = 0;
            if (modifiers.TryGetValue(Modifiers[i].Key, out modifierVal))

            CurrentValueMultiplier *= Modifiers[i].Multiplier * modifierVal;

        }
        // There is no base value here, so CurrentValue is the product itself.
        CurrentValue = CurrentValueMultiplier;
 
        _ApplyEntries();
    }
    public void ModifyAbility(Dictionary<ProceduralAbilityType, float> modifiers)
    {
        CurrentValueMultiplier = 1;
        for (int i = 0; i < TypedModifiers.Count; i++)
        {

            float modifierVal = 0;
            // Missing types are skipped, as in the string overload.
            if (modifiers.TryGetValue(TypedModifiers[i].ModifierType, out modifierVal))
                CurrentValueMultiplier *= TypedModifiers[i].ModifierValue * modifierVal;

        }
        CurrentValue = CurrentValueMultiplier;

        _ApplyEntries();
    }


    /// <summary>
    /// Unlike the calculator, this reads each field and multiplies it, so the effect compounds over
    /// calls. Two calls with CurrentValue 2 leave a float field at four times its starting value.
    /// "localScale" is the exception: it is overwritten with Vector3.one times the value, not
    /// scaled.
    /// </summary>
    public void _ApplyEntries()
    {

        for (int i = 0; i < Targets.Length; i++)
        {
            GameObject target = Targets[i];

            if (target)
            {
                if (FieldKey.Equals("localScale"))
                {
                    target.transform.localScale = Vector3.one * CurrentValue;
                }
                else
                {
                    foreach (var item in target.GetComponents<MonoBehaviour>())
                    {
                        System.Reflection.FieldInfo modifier = item.GetType().GetField(FieldKey);
                        if (modifier != null)
                        {

                            if (modifier.FieldType == typeof(Vector3))
                            {
                                // The boxed value from GetValue is unboxed to the field's own type
                                // before it is multiplied.
                                Vector3 prevValue = (Vector3)modifier.GetValue(item);
                                modifier.SetValue(item, prevValue * CurrentValue);
                            }
                            else if (modifier.FieldType == typeof(Vector2))
                            {
                                Vector2 prevValue = (Vector2)modifier.GetValue(item);
                                modifier.SetValue(item, prevValue  *CurrentValue);
                            }
                            else if (modifier.FieldType == typeof(int))
                            {
                                int prevValue = (int)modifier.GetValue(item);
                                // The product is truncated back to int, so 5 × 1.5 = 7.5 becomes
                                // 7.
                                modifier.SetValue(item, (int)(prevValue * CurrentValue));
                            }
                            else
                            {
                                float prevValue = (float)modifier.GetValue(item);
                                modifier.SetValue(item, prevValue * CurrentValue);
                            }






                        }
                    }
                }

            }








        }

        for (int i = 0; i < Scalers.Length; i++)
        {
            Scalers[i].SetScale(CurrentValue);
        }
    }

    /// <summary>
    /// Rebuilds PredictedFieldValues from scratch and reads the live field values without changing
    /// them. It relies on PredictedValueMultiplier being set beforehand.
    /// </summary>
    public void _PredictEntries()
    {
        PredictedFieldValues.Clear();
        for (int i = 0; i < Targets.Length; i++)
        {
            GameObject target = Targets[i];

            if (target)
            {
                if (FieldKey.Equals("localScale"))
                {
                    PredictedFieldValues.Add(PredictedValueMultiplier); // the scale it would get, leaving its own
                }
                else
                {
                    foreach (var item in target.GetComponents<MonoBehaviour>())
                    {
                        System.Reflection.FieldInfo modifier = item.GetType().GetField(FieldKey);
                        if (modifier != null)
                        {

                            if (modifier.FieldType == typeof(Vector3))
                            {
                                Vector3 prevValue = (Vector3)modifier.GetValue(item);
                            }
                            else if (modifier.FieldType == typeof(Vector2))
                            {
                                Vector2 prevValue = (Vector2)modifier.GetValue(item);
                            }
                            else if (modifier.FieldType == typeof(int))
                            {
                                int prevValue = (int)modifier.GetValue(item);
                            }
                            else
                            {
                                float prevValue = (float)modifier.GetValue(item);
                                // Each component on each target that has a matching float field
                                // adds its own item, so the list order follows Targets and then
                                // component order.
                                PredictedFieldValues.Add(prevValue * PredictedValueMultiplier);
                            }






                        }
                    }
                }

            }
        }
    }

    public void OnValidate()
    {
        ValidFields = 0;

        for (int i = 0; i < Targets.Length; i++)
        {
            GameObject target = Targets[i];

            if (target)
            {
                if (FieldKey.Equals("localScale"))
                {
                    ValidFields++;

                }
                else
                {
                    foreach (var item in target.GetComponents<MonoBehaviour>())
                    {
                        System.Reflection.FieldInfo modifier = item.GetType().GetField(FieldKey);
                        if (modifier != null)
                        {
                            if (modifier.FieldType == typeof(Vector3))
                                ValidFields++;
                            else if (modifier.FieldType == typeof(Vector2))
                                ValidFields++;
                            else if (modifier.FieldType == typeof(int))
                                ValidFields++;
                            else
                                ValidFields++;

                        }
                    }
                }

            }








        }

        // Each modifier contributes Multiplier × PredictionValue, whichever list it comes from.
        // Example: with two modifiers of 0.5 and PredictionValue 5, the result is 2.5 × 2.5 =
        // 6.25.
        PredictedValueMultiplier = 1;
        for (int i = 0; i < Modifiers.Count; i++)
        {
            PredictedValueMultiplier *= Modifiers[i].Multiplier * PredictionValue;
        }
        for (int i = 0; i < TypedModifiers.Count; i++)
        {
            PredictedValueMultiplier *= TypedModifiers[i].ModifierValue * PredictionValue;
        }

        PredictedMaximumValue = PredictedValueMultiplier;
        // This must run after the prediction above, since _PredictEntries multiplies by
        // PredictedValueMultiplier.
        _PredictEntries();
    }




}
