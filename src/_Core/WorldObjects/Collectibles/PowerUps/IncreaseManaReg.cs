/*
 * Raises the player's mana regeneration per second by Amount on pickup and shows "Mana" in the HUD
 * info.
 */
using UnityEngine;

public class IncreaseManaReg : PowerUp
{
    public float Amount = 5;
    public override void PickUpEffect(Player player)
    {
        player.GetComponent<GameobjectData>().Manaregeneration_Second += Amount;
        HUD.GetSingleton.Info = "Mana";

    }
}
