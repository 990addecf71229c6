/*
 * Adds SpeedIncrease to the player's ShipController speed on pickup. Each pickup adds on top of
 * earlier ones.
 */
using UnityEngine;

public class SpeedUp : PowerUp
{
    public float SpeedIncrease = 2;
    public override void PickUpEffect(Player player)
    {
        player.GetComponent<ShipController>().speed += SpeedIncrease;
    }
}
