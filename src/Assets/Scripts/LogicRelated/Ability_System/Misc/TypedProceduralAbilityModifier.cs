/*
 * Serializable pair of a ProceduralAbilityType and a value, with the value defaulting to 1.
 */
using UnityEngine;

[System.Serializable]
public class TypedProceduralAbilityModifier
{
    public ProceduralAbilityType ModifierType;

    public float ModifierValue = 1f;
}
