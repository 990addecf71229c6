/*
 * Builds a jagged line that trails the object. Every PositionSetRate physics ticks it samples a
 * point randomly offset along the object's local Y. It pushes that point onto a queue capped at
 * MaxPositions and copies the queue into PositionsArray. Every tick the array goes to the
 * LineRenderer in world space and, once at least two points exist, to an optional EdgeCollider2D
 * in local space. OnDisable empties the line and the queue, and OnEnable marks startpos to be
 * re-read on the next tick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LigthningGenerator : MonoBehaviour
{
    public LineRenderer LineDrawer;
    public Queue<Vector3> Positions = new Queue<Vector3>();
    public int PositionSetRate = 30;
    public float Turbulenz = 1;
    public int MaxPositions;
    private int setrate;
    public float Amplitude = 1;
    public Vector3[] PositionsArray;
    public float StartWidth = 2;
    public float EndWidth = 2;
    public EdgeCollider2D edgecollider;
    public Vector3 startpos;
    public Vector3 endpos;
    private int count;
    private bool init;

    void Start()
    {
        LineDrawer = GetComponent<LineRenderer>();
        PositionsArray = new Vector3[0];
    }

    void FixedUpdate()
    {
        if (init)
        {
            init = false;
            startpos = transform.position;
        }
        float scale = transform.lossyScale.x;
        // setrate counts fixed ticks down, so with PositionSetRate 30 a new point is added every
        // 30 ticks.
        setrate--;
        if (setrate <= 0)
        {
            // The random offset is divided by localScale.x before TransformPoint applies the
            // object's own scaling.
            Vector3 tomove = transform.TransformPoint(0, Random.Range(-Amplitude, Amplitude) / transform.localScale.x, 0);
            endpos = tomove;
            Positions.Enqueue(tomove);
            // Once count reaches MaxPositions the oldest point is dropped, so the queue holds at
            // most MaxPositions points.
            if (count >= MaxPositions) Positions.Dequeue();
            else count++;
            Vector3[] gen = new Vector3[MaxPositions];
            Vector3 steps = (endpos - startpos) / (MaxPositions - 1);
            for (int i = 0; i < gen.Length; i++)
            {
                gen[i] = startpos + (steps * i) + transform.TransformPoint(0, Random.Range(-Amplitude, Amplitude) / transform.localScale.x, 0) - transform.position;
                gen[i].z = transform.position.z;
            }
            setrate = PositionSetRate;
            // The width follows lossyScale.x, so the line thickens with the object's overall
            // scale.
            LineDrawer.SetWidth(scale * StartWidth, scale * EndWidth);
            PositionsArray = Positions.ToArray();
        }
        Vector2[] worldSpacePositions = new Vector2[PositionsArray.Length];
        LineDrawer.SetVertexCount(PositionsArray.Length);


        // Loop through each line positions.
        for (var i = 0; i < PositionsArray.Length; i++)
        {
            // Get the position.
            var position = PositionsArray[i];

            // Set the position.
            LineDrawer.SetPosition(i, position);

            // Transform world space point to local space and set the value at current index in the worldSpacePositions array.
            worldSpacePositions[i] = transform.InverseTransformPoint(position);
        }
        // An edge needs at least two points, so the collider is only updated and enabled once two
        // samples exist.
        if (edgecollider && worldSpacePositions.Length >= 2)
        {
            edgecollider.points = worldSpacePositions;
            edgecollider.enabled = true;
        }
    }

    private void OnDisable()
    {
        if (LineDrawer)
            LineDrawer.SetVertexCount(0);
        if (edgecollider)
            edgecollider.enabled = false;
        // A fresh queue and a zero count restart the trail from empty when the component is
        // re-enabled.
        Positions = new Queue<Vector3>();
        PositionsArray = new Vector3[0];
        count = 0;
    }

    void OnEnable()
    {
        init = true;
    }
}
