/*
 * In AIStart, subscribes to the enemy's OnKilled event. On death it triggers every entry in
 * Attacks and then every entry in Spells by name through the parent ShipController, and does
 * nothing if there is no such controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI_CastOnDeath : AI_Base
{
    public List<string> Attacks;
    public List<string> Spells;

    public override void AIStart()
    {
        base.AIStart();

        AI._GameobjectData.OnKilled.AddListener(CastOnDeath);
    }

    private void CastOnDeath()
    {
        // Unsubscribing first makes the casts happen at most once, even if OnKilled is raised
        // again.
        AI._GameobjectData.OnKilled.RemoveListener(CastOnDeath);

        ShipController shipController = GetComponentInParent<ShipController>();

        if (!shipController)
            return;

        for (int i = 0; i < Attacks.Count; i++)
        {
            shipController._ActivateAbility(Attacks[i]);
        }

        for (int i = 0; i < Spells.Count; i++)
        {
            shipController._ActivateAbility(Spells[i]);
        }        
    }
}
