/*
 * Raises the player's maximum health by Amount on pickup and shows "Leben" in the HUD info.
 */
using UnityEngine;

public class IncreaseLife : PowerUp
{
    public float Amount = 5;
    public override void PickUpEffect(Player player)
    {
        player.GetComponent<GameobjectData>().MaxHealth += Amount;
        HUD.GetSingleton.Info = "Leben";
    }
}
