/*
 * Remembers the spawn position. Once the enemy is pushed farther than ActivationDistance, it
 * drives back every update until it is within 2 units, then goes idle again. Because of these two
 * thresholds, small drifts inside ActivationDistance are never corrected.
 */
using UnityEngine;
using Sollevik.Core.Math;

public class AI_HoldPosition : AI_Base
{
    public float ActivationDistance;

    Vector3 StartPosition;

    bool activated = false;

    public override void AIStart()
    {
        base.AIStart();
        StartPosition = this.transform.position;
    }
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, ActivationDistance);
    }

    public override void AIUpdate()
    {
        if (!((Vector2)this.transform.position).IsInRange(StartPosition, ActivationDistance))
        {
            activated = true;
        }

        if (!activated)
            return;
        if (!((Vector2)this.transform.position).IsInRange(StartPosition,2f))
        {
            //move
            if (AI.UsePhysics3D)
            {
                // The 3D path uses Speed × 10 with an extra flag, while the 2D path uses Speed ×
                // 40.
                AIMovement.MoveNoRotation(AI, StartPosition - this.transform.position, AI.Speed * 10f, true);
            }
            else
                Movement.MoveNoRotation(AI._Rigidbody2D, StartPosition - (Vector3)this.transform.position, AI.Speed * 40f);
        }
        else
        {
            activated = false;
        }
    }

}
