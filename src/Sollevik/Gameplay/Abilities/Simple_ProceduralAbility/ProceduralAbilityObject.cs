/*
 * When an item is attached, this sums the typed modifier values of every
 * ProceduralAbilityModifierSource on this object and its parents. It then passes that one table to
 * each IProceduralAbility2 in the children, including inactive ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProceduralAbilityObject : MonoBehaviour, IItemAttachmentObject
{
    public void Attached(BasicItem item)
    {
        // A fresh table is built on every attach, so values from an earlier attach are not carried
        // over.
        Dictionary<ProceduralAbilityType, float> modifierStats = new Dictionary<ProceduralAbilityType, float>();
        ProceduralAbilityModifierSource[] modifierSources = GetComponentsInParent<ProceduralAbilityModifierSource>();
        foreach (var source in modifierSources)
        {
            source.ApplyModifier(modifierStats) ;  
        }

        var abilities = GetComponentsInChildren<IProceduralAbility2>(true);
        foreach (var ability in abilities)
        {
            ability.ModifyAbility(modifierStats);
        }
    }

}
