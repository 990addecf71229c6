/*
 * Power-up that, on pickup, adds PowerupScore to the score and reports that amount to
 * HODLAntiCheat.
 */
using Sollevik.Core.Samples;
using UnityEngine;


public class PowerUp_Score : PowerUp
{
    public int PowerupScore = 30;
    public override void PickUpEffect(Player player)
    {
        HODLAntiCheat.AddDivine(9, 7, PowerupScore);
        HODLController.AddScore(PowerupScore);
    }
}
