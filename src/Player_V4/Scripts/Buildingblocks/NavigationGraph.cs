/*
 * Finds a route through nodes whose positions are offsets from this object and whose neighbours
 * are indices into Nodes. calcAStar walks greedily from the node nearest the start, always
 * stepping to the unvisited neighbour nearest the target and backing up from dead ends. It uses
 * each node's Open flag as its visited mark, so the flags are shared state, reset on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using static UnityEngine.UI.GridLayoutGroup;



public class NavigationGraph : MonoBehaviour
{

    public List<Node> Nodes = new List<Node>();

    public bool loop;

    void Start()
    {

    }

    public Node GetClosestNode(Vector2 position)
    {
        float[] values = new float[Nodes.Count];

        for (int i = 0; i < Nodes.Count; i++)
        {
            values[i] = ((Nodes[i].pos + (Vector2)this.transform.position) - position).sqrMagnitude;
        }
        // With no candidates the loop below never runs and null is returned; on a tie, the
        // earliest node in the list wins.
        float minvalue = Mathf.Min(values);

        for (int i = 0; i < values.Length; i++)
        {
            if (minvalue == values[i])
            {
                return Nodes[i];
            }
        }
        return null;
    }
    public Node GetClosestNode(Vector2 position, List<Node> nodes)
    {
        float[] values = new float[nodes.Count];

        for (int i = 0; i < nodes.Count; i++)
        {
            values[i] = ((nodes[i].pos + (Vector2)this.transform.position) - position).sqrMagnitude;
        }
        float minvalue = Mathf.Min(values);

        for (int i = 0; i < values.Length; i++)
        {
            if (minvalue == values[i])
            {
                return nodes[i];
            }
        }
        return null;
    }


    public List<Node> calcAStar(Vector2 targetPosition, Vector2 startPosition)
    {
        Node targetNode = GetClosestNode(targetPosition);
        Node startNode = GetClosestNode(startPosition);

        Node current = startNode;
        Node last = current;

        List<Node> path = new List<Node>();
        path.Add(startNode);

        List<Node> neighbours = new List<Node>();

        // An empty graph gives a path holding only null.
        if (current == null)
        {
            return path;
        }

        int loopcounter = 0;


        for (int i = 0; i < Nodes.Count; i++)
        {
            Nodes[i].Open = true;
        }

        current.Open = false;



        // Example: start A links to B and D, D is a dead end nearer the target, and B links to
        // target C. The walk goes from A to D, finds nothing open, drops D and returns to A, then
        // goes from A to B to C, giving the path A, B, C after four steps.
        while ((current.pos != targetNode.pos) && loopcounter < 2 * Nodes.Count) // each node entered and left at most once
        {
            loopcounter++;






            neighbours.Clear();
            for (int i = 0; i < current.Neighbours.Count; i++)
            {
                Node neighbour = Nodes[current.Neighbours[i]];

                if (neighbour.Open)
                {
                    neighbours.Add(neighbour);
                }
            }


            current = GetClosestNode(targetPosition, neighbours);

            if (current == null)
            {
                if (path.Count > 1)
                    path.RemoveAt(path.Count - 1); // a dead end: back to the node before it, whose other neighbours are still open
                current = last = path[path.Count - 1];
            }
            else
            {
                last = current;

                path.Add(current);

                current.Open = false;
            }


        }

        // When the step limit runs out before reaching the target, only the start node is
        // returned.
        if (path[path.Count - 1] != targetNode)
        {
            path.Clear();
            path.Add(startNode);
        }
        return path;
    }

    private void OnDrawGizmos()
    {


        foreach (Node n1 in Nodes)
        {


            Vector3 p1 = n1.pos;

            Gizmos.DrawSphere(this.transform.position + p1, 2);

            for (int i = 0; i < n1.Neighbours.Count; i++)
            {

                Gizmos.DrawLine(this.transform.position + p1, this.transform.position + (Vector3)Nodes[n1.Neighbours[i]].pos);
            }


        }
    }



}

[System.Serializable]
public class Node
{
    public Node()
    {
        Open = true;
        pos = new Vector2();
        Neighbours = new List<int>();
        detectionRange = 4;
    }

    public Vector2 pos;

    public List<int> Neighbours;

    public bool Open;

    public float detectionRange = 4;
}
