/*
 * Carries one hit's damage through calculation handlers, which may change Damage before it is
 * applied.
 */
using UnityEngine;

public class DamageCalculationEventArgs
{
    public float Damage;
    public ElementType Type;
    public GameobjectData Origin;
    public GameobjectData Victim;
}
