/*
 * Applies BuffToApply to the player's GameobjectData on pickup. Players without that component get
 * nothing.
 */
using UnityEngine;

public class BuffPowerUp : PowerUp
{
    public BasicBuff BuffToApply;

    public override void PickUpEffect(Player player)
    {
        if (player.GetComponent<GameobjectData>())
        {
            BuffToApply.ApplyInstancedBuff(player.GetComponent<GameobjectData>());
        }

    }
}
