/*
 * Steers the enemy through the nodes of a PathNetwork in order, or to random nodes. Each AIUpdate
 * wraps or halts at the end of the list, advances when the current node is within NextPosRange,
 * and otherwise pushes toward it. Movement goes through AIMovement for 3D physics or Movement for
 * 2D. A path that is a child of this enemy is detached at start and destroyed along with the
 * enemy.
 */
using UnityEngine;
using Sollevik.Core.Math;

public class AI_FollowPath : AI_Base
{
    public bool Rotate = true;
    public PathNetwork Path;

    public int currentPos;
    public float NextPosRange = 1f;
    public float RotateSpeedMultiplier = 1f;
    public bool RandomPositions = false;
    public override void AIStart()
    {
        base.AIStart();

        if (Path == null)
        {
            Debug.LogWarning("Follow Path has no Path assigned!");
            return;
        }
        // Detaching keeps the path fixed in the world while the enemy moves. destroypath makes
        // OnDestroy remove it together with the enemy.
        if (Path.GetComponentInParent<EnemyAI>() is EnemyAI e)
        {
            if (e == this.AI)
            {
                Path.transform.SetParent(null);
                destroypath = true;
            }
        }
    }
    bool destroypath;

    void OnDestroy()
    {
        if(destroypath && Path)
        {
            Destroy(Path.gameObject);
        }
    }
    public override void AIUpdate()
    {
        if (Path == null)
            return;

        // Past the last node, a looping path restarts at 0. A non-looping path returns here on
        // every call, so the enemy stops steering.
        if (currentPos >= Path.Positions.Count)
        {
            if (Path.loop)
            {
                currentPos = 0;
            }
            else
            {
                return;
            }
        }

        // Reaching a node only picks the next one. Movement resumes on the following call.
        if (((Vector2)this.transform.position).IsInRange(Path.GetNodePosition(currentPos), NextPosRange))
        {
            // The integer Random.Range gives 0 to Count−1, and it may pick the node just reached.
            if(RandomPositions)
                currentPos = UnityEngine.Random.Range(0, Path.Positions.Count);
            else
                currentPos++;

            return;
        }

        // The push strength is Speed × 40 × SpeedMultiplicator. Rotating 3D movement uses the AI's
        // turn speed times RotateSpeedMultiplier, while the 2D call uses a fixed 0.1.
        if (Rotate)
        {
            if (AI.UsePhysics3D)
            {
                AIMovement.MoveTowardsObject(AI, this.gameObject,
                Path.GetNodePosition(currentPos),
                AI.Speed * 40f * SpeedMultiplicator, AI.TurnSpeed * RotateSpeedMultiplier);
            }
            else
                Movement.MoveTowardsObject(AI._Rigidbody2D,
                    Path.GetNodePosition(currentPos),
                    AI.Speed * 40f * SpeedMultiplicator, 0.1f);
        }
        else
        {
            // Without rotation, the raw offset to the node is passed as the direction, keeping
            // only x and y.
            if (AI.UsePhysics3D == true)
                AIMovement.MoveNoRotation(AI, this.gameObject, (Vector2)(Path.GetNodePosition(currentPos) - this.transform.position), AI.Speed * 40f * SpeedMultiplicator);
            else
                Movement.MoveNoRotation(AI._Rigidbody2D, (Vector2)(Path.GetNodePosition(currentPos) - this.transform.position), AI.Speed * 40f * SpeedMultiplicator);
        }
    } 

    void OnDrawGizmos()
    {
        if(Path == null)
        {
            return;
        }
        // Skips drawing once a non-looping path has finished, since the index would be out of
        // range.
        if (currentPos >= Path.Positions.Count)
        {
            return;
        }

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(this.transform.position, Path.GetNodePosition(currentPos));
        Gizmos.DrawWireSphere(Path.GetNodePosition(currentPos), NextPosRange);
    }

    public void SetPath(PathNetwork path)
    {
        Path = path;
    }
}
