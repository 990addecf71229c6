/*
 * Asks a NavigationGraph for a route from this object to target, keeps it in Path and turns path
 * nodes back into world positions. In the editor it can redraw the route on every gizmo pass.
 */
using System.Collections.Generic;
using UnityEngine;



public class UseAStar : MonoBehaviour
{
    public List<Node> Path;

    public NavigationGraph graph;

    public GameObject target;

  

    public List<Node> DebugPath;

    public bool ShowDebugPath;

    public bool ValidPath;

    public void UseASTAR()
    {
        Path = graph.calcAStar(target.transform.position, gameObject.transform.position);
    }


    public Vector2 NodePosition(int i)
    {
        return Path[i].pos + (Vector2)graph.gameObject.transform.position;
    }


  

    private void OnDrawGizmos()
    {
        if (ShowDebugPath)
        {
            // DebugPath only acts as a switch here, since its contents are replaced by a fresh
            // search on each draw.
            if (DebugPath == null)
            {
                return;
            }

            DebugPath = graph.calcAStar(target.transform.position, gameObject.transform.position);
            Gizmos.color = Color.yellow;


            Gizmos.DrawWireSphere(graph.transform.position + (Vector3)DebugPath[0].pos, 5);

            // Lines run from this object to the first node, along the path, and from the last node
            // to target; a failed search yields only the start node, so the drawing goes straight
            // from it to target.
            Gizmos.DrawLine(transform.position, graph.transform.position + (Vector3)DebugPath[0].pos);

            for (int i = 0; i < DebugPath.Count - 1; i++)
            {
                Gizmos.DrawLine(graph.transform.position + (Vector3)DebugPath[i].pos, graph.transform.position + (Vector3)DebugPath[i + 1].pos);
                Gizmos.DrawWireSphere(graph.transform.position + (Vector3)DebugPath[i].pos, 5);

            }
            Gizmos.DrawWireSphere(graph.transform.position + (Vector3)DebugPath[DebugPath.Count - 1].pos, 5);
            Gizmos.DrawLine(target.transform.position, graph.transform.position + (Vector3)DebugPath[DebugPath.Count - 1].pos);


        }

    }



}
