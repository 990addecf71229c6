/*
 * Holds waypoints stored as offsets from this object, turns them into world positions and can
 * place a transform on a chosen or random waypoint.
 */
using System.Collections.Generic;
using UnityEngine;



public class PathNetwork : MonoBehaviour
{
    public List<Vector3> Positions = new List<Vector3>();

    public bool loop;
    // Start is called before the first frame update
    void Start()
    {

    }




    private void OnDrawGizmosSelected()
    {

        // All but the last waypoint get a sphere and a line to the next. The last waypoint's
        // sphere and the closing line appear only with loop set, and z is dropped here but kept by
        // GetNodePosition.
        for (int i = 0; i < Positions.Count - 1; i++)
        {

            Vector3 p1 = new Vector3(Positions[i].x, Positions[i].y );
            Gizmos.DrawSphere(this.transform.position + p1, 2);
            Gizmos.DrawLine(this.transform.position + p1, this.transform.position + new Vector3(Positions[i + 1].x, Positions[i + 1].y));

        }

        if (loop)
        {
            Vector3 p1 = new Vector3(Positions[Positions.Count - 1].x, Positions[Positions.Count - 1].y);
            Gizmos.DrawSphere(this.transform.position + p1, 2);
            Gizmos.DrawLine(this.transform.position + p1, this.transform.position + new Vector3(Positions[0].x, Positions[0].y));
        }
    }

    public Vector3 GetNodePosition(int i)
    {
        return transform.position + Positions[i];
    }


    public void TeleportToPoint(Transform trans, int position)
    {
        trans.position = GetNodePosition(position);
    }

    public void TeleportToRandomPoint(Transform trans)
    {
        // The int upper bound is exclusive, so any index from 0 to Count - 1 can come up.
        trans.position = GetNodePosition(Random.Range(0, Positions.Count));
    }
}
