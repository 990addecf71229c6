/*
 * Adds its own modifier value and any extra typed values into a shared table. Several sources can
 * write into the same dictionary, and their values for a type are summed.
 */
using System.Collections.Generic;
using UnityEngine;


    public class ProceduralAbilityModifierSource : MonoBehaviour
    {

    
    public List<TypedProceduralAbilityModifier> AdditionalEntries = new List<TypedProceduralAbilityModifier>();
    public ProceduralAbilityType ModifierKey;
    public float ModifierValue;


   public void ApplyModifier(Dictionary<ProceduralAbilityType, float> modifiers)
    {
        // Example: two sources each adding 2 to the same type leave 4. The first source to touch a
        // type creates its entry.
        if (modifiers.ContainsKey(ModifierKey))
        {
            modifiers[ModifierKey] += ModifierValue;
        }
        else
        {
            modifiers[ModifierKey] = ModifierValue;
        }
        // Duplicate types inside AdditionalEntries also add up, just as values from separate
        // sources do.
        for (int i = 0; i < AdditionalEntries.Count; i++)
        {
            if (modifiers.ContainsKey(AdditionalEntries[i].ModifierType))
            {
                modifiers[AdditionalEntries[i].ModifierType] += AdditionalEntries[i].ModifierValue;
            }
            else
            {
                modifiers[AdditionalEntries[i].ModifierType] = AdditionalEntries[i].ModifierValue;
            }
        }
    }
    }
