/*
 * Wanders an AI between random points near itself. AIUpdateInit picks a first point and records
 * the start position as the constraint center. Each AIUpdate then steers toward CurrentPoint and
 * picks a new point once it is within NewPointDistance on the XY plane or currentDuration has
 * dropped below zero. The 3D-physics branch moves by force through AIMovement, can wait at a
 * reached point and can randomize its speed. The 2D branch drives the Rigidbody2D and also repicks
 * when AI.NearWall is set.
 */
using System;
using Sollevik.Core.Math;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class AI_RandomMove : AI_Base
{
    
    public float NewPointDistance = 1f;
    public float MaxDistance = 10f;
    public Vector3 CurrentPoint;
    public float ConstraintRadius = 0;
    public bool UseConstraint = false;
    public bool ZeroX = false;
    public bool ZeroY = false;
    public bool StopAtTarget = false;
    public bool RandomizeSpeed = false;

    public Vector2 RandomSpeedMinMax = new Vector2(0.01f, 1f);
    public Vector2Int PointDurationMinMax = new Vector2Int(100, 1000);

    public Vector3 constraintPoint;
    /// <summary>
    /// Countdown in AIUpdate calls, set for each new point from PointDurationMinMax with the upper
    /// bound excluded. It caps the travel time and, with StopAtTarget, also sets how long the AI
    /// waits at the point.
    /// </summary>
    private int currentDuration = 0;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, MaxDistance);
        if (UseConstraint)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, ConstraintRadius);
        }
    }

    /// <summary>
    /// The random offset lies in a square, not a circle: with MaxDistance 10, a roll of (1, 1) puts
    /// the point about 14.1 away, outside the yellow gizmo sphere. The point's z comes from the
    /// current position.
    /// </summary>
    public override void AIUpdateInit()
    {
        //Setting up the first point
        CurrentPoint = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
        CurrentPoint *= MaxDistance;
        CurrentPoint += transform.position;
        constraintPoint = this.transform.position;
    }

    public override void AIUpdate()
    {
        if (AI.UsePhysics3D)
        {
            var checkRange = MathUtilities.IsInRange((Vector2)transform.position, (Vector2)CurrentPoint, NewPointDistance);
            // Waiting only happens while time is left: with a duration of 300 and 100 calls of
            // travel, about 200 calls are spent at the point. Once the count reaches 0 the else
            // branch runs, the point is in range, and a new one is picked.
            if (checkRange && StopAtTarget && currentDuration > 0)
            {
                //currently at target, waiting at target for a while.
                currentDuration--;
                return;
            }
            else
            {
                //Move
                AIMovement.MoveNoRotation(AI, CurrentPoint - transform.position, (AI.Speed * 10) * SpeedMultiplicator, true);
                if (checkRange || currentDuration < 0)
                {
                    CurrentPoint = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                    
                    //zero out x or y value?
                    if (ZeroX) { CurrentPoint.x = 0;}
                    if (ZeroY) { CurrentPoint.y = 0; }

                    CurrentPoint *= MaxDistance;
                    CurrentPoint += transform.position;

                    // A point farther than ConstraintRadius from the start position is placed on
                    // the circle of that radius around it. Comparing squared lengths avoids a
                    // square root.
                    if (UseConstraint)
                    {
                        Vector3 dir = constraintPoint - CurrentPoint;
                        if (dir.sqrMagnitude > ConstraintRadius * ConstraintRadius)
                        {
                            CurrentPoint = constraintPoint + dir.normalized * ConstraintRadius;
                        }
                    }

                    //Set new duration
                    currentDuration = UnityEngine.Random.Range(PointDurationMinMax.x, PointDurationMinMax.y);

                    //Randomize speed for next move?
                    if (RandomizeSpeed)
                    {
                        SpeedMultiplicator = UnityEngine.Random.Range(RandomSpeedMinMax.x, RandomSpeedMinMax.y);
                    }
                }
            }
        }
        else
        {
            Movement.MoveNoRotation(this.AI._Rigidbody2D, (Vector2)(CurrentPoint - transform.position), (AI.Speed * 10)); 
            if (MathUtilities.IsInRange((Vector2)transform.position, (Vector2)CurrentPoint, NewPointDistance) || AI.NearWall || currentDuration < 0)
            {
                CurrentPoint = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                CurrentPoint *= MaxDistance;
                CurrentPoint += transform.position;

                if (UseConstraint)
                {
                    Vector3 dir = constraintPoint - CurrentPoint;
                    if (dir.sqrMagnitude > ConstraintRadius * ConstraintRadius)
                    {
                        CurrentPoint = constraintPoint + dir.normalized * ConstraintRadius;
                    }
                }

                //Set new duration
                currentDuration = UnityEngine.Random.Range(PointDurationMinMax.x, PointDurationMinMax.y);
            }
        }

        // Runs on every call except the waiting return above, which does its own decrement.
        currentDuration--;
    }
}
