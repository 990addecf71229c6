/*
 * Carries the EnemyAI objects found under it. Start records their world positions and switches off
 * their colliders and physics so they ride along. ReleaseFleet turns their AI on, restores
 * physics, and moves them under root, or to the scene root when root is unset.
 */
using System.Collections.Generic;
using UnityEngine;

public class Carrier : MonoBehaviour
{
    EnemyAI[] Fleet;

    public Transform root;

    List<Vector3> Positions;
    // Start is called before the first frame update
    void Start()
    {
        Fleet = GetComponentsInChildren<EnemyAI>();

        Positions = new List<Vector3>();

        for (int i = 0; i < Fleet.Length; i++)
        {
            Positions.Add(Fleet[i].transform.position);
            Fleet[i].GetComponent<Collider2D>().enabled = false;
            Fleet[i].GetComponent<Rigidbody2D>().isKinematic = true;
        }

        // A tenth of a second later, the fleet is put back on the positions recorded here.
        Invoke("FixPositions", 0.1f);
    }

    public void FixPositions()
    {
        for (int i = 0; i < Fleet.Length; i++)
        {
            Fleet[i].transform.position = Positions[i];
        }
    }

    public void ReleaseFleet()
    {
        for (int i = 0; i < Fleet.Length; i++)
        {
            Fleet[i].AIActive(true);
            Fleet[i].GetComponent<Collider2D>().enabled = true;
            Fleet[i].GetComponent<Rigidbody2D>().isKinematic = false;
            if (root)
            {
                Fleet[i].transform.SetParent(root);
            }
            else
            {
                Fleet[i].transform.SetParent(null);
            }
        }
    }
}
