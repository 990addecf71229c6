/*
 * Moves the enemy to one chosen node of a PathNetwork on request, then idles there. MoveToPosition
 * or MoveToRandomPosition set nextPosition, and each AIUpdate wraps it into range and pushes
 * toward that node. When the node is within NextPosRange, it is recorded as currentPosition, and
 * movement stops until a different index is requested. A path that is a child of this enemy is
 * detached at start and destroyed along with the enemy.
 */
using UnityEngine;
using Sollevik.Core.Math;
using Sollevik.Core.SollevikAttributes;

public class AI_MoveToPath : AI_Base
{
    public bool Rotate = true;
    public PathNetwork Path;

    public int nextPosition;
    [ReadonlyText]
    public int currentPosition;

    public float NextPosRange = 1f;
    public float RotateSpeedMultiplier = 1f;

    public override void AIStart()
    {
        base.AIStart();

        if (Path == null)
        {
            Debug.LogWarning("Follow Path has no Path assigned!");
            return;
        }
        // Detaching keeps the path fixed in the world. OnDestroy then removes it together with the
        // enemy.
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
        if (destroypath && Path)
        {
            Destroy(Path.gameObject);
        }
    }
    public override void AIUpdate()
    {
        if (Path == null)
            return; 

        // Both indices start at 0, so the enemy stays put until a different index is requested.
        if (currentPosition == nextPosition)
        {
            return;
        }

        // Out-of-range indices wrap around. With 4 nodes, a request for 6 targets node 2.
        nextPosition = nextPosition % Path.Positions.Count;

        // Arrival only records the node. Since the indices are then equal, later calls return
        // early.
        if (((Vector2)this.transform.position).IsInRange(Path.GetNodePosition(nextPosition), NextPosRange))
        {
            currentPosition = nextPosition;

            return;
        }
        
        // The push strength is Speed × 40 × SpeedMultiplicator. Rotating 3D movement uses the AI's
        // turn speed times RotateSpeedMultiplier, while the 2D call uses a fixed 0.1.
        if (Rotate)
        {
            if (AI.UsePhysics3D)
            {
                AIMovement.MoveTowardsObject(AI, this.gameObject,
                Path.GetNodePosition(nextPosition),
                AI.Speed * 40f * SpeedMultiplicator, AI.TurnSpeed * RotateSpeedMultiplier);
            }
            else
                Movement.MoveTowardsObject(AI._Rigidbody2D,
                    Path.GetNodePosition(nextPosition),
                    AI.Speed * 40f * SpeedMultiplicator, 0.1f);
        }
        else
        {
            if (AI.UsePhysics3D == true)
                AIMovement.MoveNoRotation(AI, this.gameObject, (Vector2)(Path.GetNodePosition(nextPosition) - this.transform.position), AI.Speed * 40f * SpeedMultiplicator);
            else
                Movement.MoveNoRotation(AI._Rigidbody2D, (Vector2)(Path.GetNodePosition(nextPosition) - this.transform.position), AI.Speed * 40f * SpeedMultiplicator);
        }
    }

    void OnDrawGizmos()
    {
        if (Path == null)
        {
            return;
        }
        // The gizmo uses the index as requested, before wrapping, so it draws nothing for indices
        // past the end.
        if (nextPosition >= Path.Positions.Count)
        {
            return;
        }

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(this.transform.position, Path.GetNodePosition(nextPosition));
        Gizmos.DrawWireSphere(Path.GetNodePosition(nextPosition), NextPosRange);
    }

    public void SetPath(PathNetwork path)
    {
        Path = path;
    }

    public void MoveToPosition(int position)
    {
        nextPosition = position;
    }

    public void MoveToRandomPosition()
    {
        // The result is 0 to Count−1 and may equal currentPosition, in which case the enemy does
        // not move. Path must be assigned.
        nextPosition = Random.Range(0, Path.Positions.Count);
    }
}
