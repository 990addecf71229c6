/*
 * Describes one heal for OnHeal listeners; IsFullHeal marks a restore to MaxHealth.
 */
using System;

public class HealCalculationEventArgs
{
    public float HealAmount;
    public ElementType Type;
    public GameobjectData Origin;
    public GameobjectData Victim;
    public bool IsFullHeal;
}
