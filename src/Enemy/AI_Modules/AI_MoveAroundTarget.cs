/*
 * Orbits the AI's target at DistanceToTarget. An angle advances at RotationSpeed degrees per
 * second, and the direction can be flipped at start or by a once-per-second random roll. The
 * resulting point on the circle is either steered toward with force or set directly on whichever
 * rigidbody exists.
 */
using UnityEngine;
using Sollevik.Core.SollevikAttributes;

public class AI_MoveAroundTarget : AI_Base
{
    public float DistanceToTarget;

    public bool UseForce = false;

    public float RotationSpeed;

    public float chancePerSecond = 10f;

    public bool randomizeDirection;

    private float directionMultiplier = 1f;

    public bool randomizeDirectionAtStart;

    private float currentAngle;

    private float randomizeTimer;

    [ReadonlyText]
    public Vector2 newpos;
    public Vector2 Move;

    public override void AIStart()
    {
        base.AIStart();
        currentAngle = 0f;
        if (randomizeDirectionAtStart)
        {
            directionMultiplier = Random.value > 0.5f ? 1 : -1;
        }
    }

    public override void AIUpdate()
    {
        if (AI._Target == null)
            return;
        if (randomizeDirection)
        {
            // Once per accumulated second, flips direction with chancePerSecond percent
            // probability. The default 10 gives 0.1 per second.
            randomizeTimer += Time.deltaTime;
            if (randomizeTimer >= 1f)
            {
                randomizeTimer = 0f;
                if(Random.value < chancePerSecond*0.01f)
                    directionMultiplier *= -1f;
            }
        }
          
        // Angle in degrees. With RotationSpeed 90, one full orbit takes 4 seconds.
        currentAngle += RotationSpeed * directionMultiplier * Time.deltaTime;        
        float angleInRadians = currentAngle * Mathf.Deg2Rad;
   
        // The point on the circle around the target. Angle 0 lies DistanceToTarget to the target's
        // right along +x.
        newpos = new Vector2(AI._Target.transform.position.x + Mathf.Cos(angleInRadians) * DistanceToTarget,
           AI._Target.transform.position.y + Mathf.Sin(angleInRadians) * DistanceToTarget);

        // The force mode pushes toward the point. Otherwise MovePosition places the body on the
        // circle directly, and both rigidbody types are tried.
        if(UseForce)
        {
            AIMovement.MoveNoRotation(AI, newpos - (Vector2)this.transform.position, AI.Speed * 40f * SpeedMultiplicator);
        }
        else
        {
            if (AI._Rigidbody2D)
                AI._Rigidbody2D.MovePosition(newpos);

            if (AI._Rigidbody)
                AI._Rigidbody.MovePosition(newpos);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, DistanceToTarget);
    }
}
