/*
 * Pushes the enemy every update along its local right axis, or opposite to it when Backward is
 * set, with strength Speed × 40 × SpeedMultiplicator.
 */
using UnityEngine;

public class AI_MoveStraight : AI_Base
{
    /// <summary>
    /// if true, the enemy will move backwards
    /// </summary>
    public bool Backward;
    public override void AIUpdate()
    {       
        // The 3D call passes an extra true flag that the 2D call does not have.
        if (AI.UsePhysics3D == true)
        {
            if (Backward)
                Movement.MoveNoRotation(AI._Rigidbody, transform.right * -1, AI.Speed * 40f * SpeedMultiplicator, true);
            else
                Movement.MoveNoRotation(AI._Rigidbody, transform.right, AI.Speed * 40f * SpeedMultiplicator, true);
        }
        else
        {
            if (Backward)
                Movement.MoveNoRotation(AI._Rigidbody2D, transform.right * -1, AI.Speed * 40f * SpeedMultiplicator);
            else
                Movement.MoveNoRotation(AI._Rigidbody2D, transform.right, AI.Speed * 40f * SpeedMultiplicator);
        }
    }
}
