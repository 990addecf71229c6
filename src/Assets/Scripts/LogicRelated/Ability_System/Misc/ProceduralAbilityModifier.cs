/*
 * Serializable pair of a string key and a multiplier, with the multiplier defaulting to 1.
 */
using UnityEngine;

[System.Serializable]
public class ProceduralAbilityModifier
{
    public string Key =  "";
    public float Multiplier = 1f;
}
