/*
 * Builds a jagged trail of world-space points behind a moving object. Every PositionSetRate
 * physics steps it records the object's position with a random sideways offset and keeps at most
 * MaxPositions points in a queue. From that queue it rebuilds an edge collider and a curve mesh,
 * and Update draws the mesh every frame. OnDisable resets everything, so a re-enabled object
 * starts a new trail.
 */
using UnityEngine;
using System.Collections.Generic;

public class LigthningGenerator_new : MonoBehaviour
{
    public Material LightningMaterial;
    /// <summary>
    /// The oldest point is at the head. Points are stored in world space, so earlier points stay
    /// where they were as the object moves on.
    /// </summary>
    public Queue<Vector3> Positions = new Queue<Vector3>();
    public int MaxPositions;
    public int PositionSetRate = 30;
    /// <summary>
    /// Starts at 0, so the first FixedUpdate records a point at once.
    /// </summary>
    int setrate;
    public float Turbulenz = 1;
    public float Amplitude = 1;
    public float StartWidth = 2;
    public float EndWidth = 2;
    public Vector3[] PositionsArray;

    public EdgeCollider2D edgecollider;
    public Vector3 startpos;
    public Vector3 endpos;

    /// <summary>
    /// Tracks the queue length until it reaches MaxPositions.
    /// </summary>
    int count;
    Mesh mesh;

    void Start()
    {
        PositionsArray = new Vector3[] {  };
    }


    void FixedUpdate()
    {
        float globalScaling = transform.lossyScale.x;

        //--------- Setup PositionArray Queue ---------//
        setrate--;
        if (setrate <= 0)
        {
            // The offset is along local y and scaled by the x world scale, so the jitter grows
            // with the object.
            Vector3 position = transform.TransformPoint(0, Random.Range(-Amplitude, Amplitude) * globalScaling, 0);
            // The first point sits exactly at the object's origin, with no offset.
            if (Positions.Count == 0) position = transform.TransformPoint(0,0,0);            
            endpos = position;
            Positions.Enqueue(position);
            // With MaxPositions 3, the fourth point is enqueued and the oldest is dropped, so the
            // queue stays at three.
            if (count >= MaxPositions)
            {
                Positions.Dequeue();
            }
            else count++;
            setrate = PositionSetRate;
            PositionsArray = Positions.ToArray();

            //--------- Turn Positions into 2dCollider ----------//
            Vector2[] positions2D = new Vector2[PositionsArray.Length];
            for (int i = 0; i < PositionsArray.Length; i++)
            {
                // EdgeCollider2D points are local to the collider's transform, so world points are
                // mapped back here. The Vector2 conversion drops z.
                positions2D[i] = transform.InverseTransformPoint(PositionsArray[i]);
            }
            // An edge needs two points, so the collider is left as it was until the trail has two.
            if (edgecollider && PositionsArray.Length >= 2)
            {
                edgecollider.points = positions2D;
                edgecollider.enabled = true;
            }


            MeshGenerators.GenerateCurve(ref mesh, PositionsArray, StartWidth * globalScaling, transform, false);
        }
    }

    private void Update()
    {
        Graphics.DrawMesh(mesh, Vector3.zero, Quaternion.identity, LightningMaterial, 0);
    }

    private void OnDisable()
    {
        if (edgecollider)
        {
            edgecollider.enabled = false;
        }
        if (mesh)
        {
            mesh.Clear();
        }
        Positions = new Queue<Vector3>();
        PositionsArray = new Vector3[]{ };
        count = 0;
    }
}
