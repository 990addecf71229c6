/*
 * Restores the player to full health on pickup.
 */
using UnityEngine;

public class FullHeal : PowerUp
{
    public override void PickUpEffect(Player player)
    {
        player.GetComponent<GameobjectData>()._HealFull();
    }
}
