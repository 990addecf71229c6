using Sollevik.Core.Math;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class AI_Pursue : AI_Base
{
    public bool NoRotation = false;
    
    public Vector3 NoRotationAxisFactor = new Vector3(1, 1, 1);
    public Vector3 NoRotationAxisTolerance = new Vector3(1, 1, 1);

    public float ToClose = 0f;
    /// <summary>
    /// When the pursue AI are to close, the move distance will be damped to keep it away
    /// </summary>
    public bool KeepDistance = false;
    public float ToCloseTolerance = 1f;

    /// <summary>
    /// Defines the update routine that shall be executed in the AI Base
    /// </summary>
    public override void AIUpdate()
    {
        if (AI._Target == null)
            return;

        // Distance is checked on x and y only, so z never counts. Outside ToClose the AI chases;
        // inside it only turns and may back away.
        if (!MathUtilities.IsInRange((Vector2)AI._Target.transform.position, (Vector2)transform.position, ToClose))
        {
            if (NoRotation)
            {
                // Per-axis offsets below NoRotationAxisTolerance are zeroed so the AI does not
                // jitter on an axis where it is already lined up.
                Vector3 distance = AI._Target.transform.position - this.AI._Rigidbody.position;

                //if distance to close, set it to zero,
                if (Mathf.Abs(distance.x) < NoRotationAxisTolerance.x)
                {
                    distance.x = 0;
                }
                if (Mathf.Abs(distance.y) < NoRotationAxisTolerance.y)
                {
                    distance.y = 0;
                }
                if (Mathf.Abs(distance.z) < NoRotationAxisTolerance.z)
                {
                    distance.z = 0;
                }

                //Changing the movement direction axis serves as "rotation" here.
                distance.Scale(NoRotationAxisFactor);
                AIMovement.MoveNoRotation(AI, distance, (AI.Speed * 40) * SpeedMultiplicator, true);
            }
            else
            {
				AIMovement.MoveTowardsObject(AI, AI._Rigidbody, AI._Target.gameObject, (AI.Speed * 40) * SpeedMultiplicator, AI.TurnSpeed);
			}
        }
        else
        {
            if (!NoRotation)
            {
                AIMovement.RotateTowardsObject(this.AI._Rigidbody.gameObject, AI._Target.gameObject, AI.TurnSpeed);
            }
            // Backing off starts only inside ToClose minus ToCloseTolerance. With ToClose 5 and
            // tolerance 1, the AI holds still between 4 and 5, which avoids flipping between
            // chasing and retreating at the edge.
            if (KeepDistance && MathUtilities.IsInRange((Vector2)AI._Target.transform.position, (Vector2)transform.position, ToClose - ToCloseTolerance))
            {
                Vector3 distance = AI._Target.transform.position - this.AI._Rigidbody.position;
                // The negated offset pushes directly away from the target.
                AIMovement.MoveNoRotation(AI, distance * -1, (AI.Speed * 40) * SpeedMultiplicator, true);
            }            
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, ToClose);

    }

}
