/*
 * Moves the object along a wave around the position recorded in AIStart. Y drives a sine offset on
 * y and X a cosine on x, so both together trace a circle of radius amplitude. frequencyOffset,
 * rolled once, puts the phases of different objects out of step. UseForce pushes the object toward
 * the target, otherwise the rigidbody present is moved there directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using Sollevik.Core.Math;

public class AI_SinusMovement : AI_Base
{
    public float amplitude;
    public float frequency;
    public Vector2 frequencyStartMinMax;
    private Vector2 StartPosition;

    public bool Y = false;
    public bool X = false;

    public bool Local = false;

    public bool UseForce = false;

    public Vector2 newpos;
    public Vector2 Move;

    private float frequencyOffset;

    public override void AIStart()
    {
        base.AIStart();
        StartPosition = transform.position;
        frequencyOffset = Random.Range(frequencyStartMinMax.x, frequencyStartMinMax.y);
    }

    public override void AIUpdate()
    {
        Move = new Vector2();
        if (Y) 
            Move = (amplitude * Mathf.Sin(Time.time * frequency + frequencyOffset)) * new Vector2(0,1);

        if (X)
            Move.x = Mathf.Cos(Time.time * frequency + frequencyOffset) * amplitude;

        // With Local, the offset turns with the object's z angle: at 90 degrees a Y-only wave runs
        // along world minus x.
        if (Local)
            Move = Quaternion.AngleAxis(transform.eulerAngles.z, Vector3.forward) * Move;
	    
        newpos = StartPosition + Move;

        // Outside Local mode, an axis that is not waved keeps its current coordinate, so the wave
        // leaves it where it is.
        if (!Local)
        {
            if (!X)
                newpos.x = transform.position.x;
            if (!Y)
                newpos.y = transform.position.y;
        }

        if (UseForce)
            AIMovement.MoveNoRotation(AI, newpos - (Vector2)transform.position, (AI.Speed * 40) * SpeedMultiplicator);
        else
        {
            if (AI._Rigidbody2D)
                AI._Rigidbody2D.MovePosition(newpos);
            if (AI._Rigidbody)
                AI._Rigidbody.MovePosition(newpos);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, amplitude);
    }
}
