/*
 * Every frame deactivates, rather than destroys, each direct child farther than destroyDistance
 * from this object; the selection gizmo draws that radius.
 */
using UnityEngine;

public class DestroyChildrenOutOfRange : MonoBehaviour
{

    public float destroyDistance = 10;

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, destroyDistance);
    }

    private void Update()
    {
        foreach(Transform child in transform)
        {
            if (Vector3.Distance(child.position,transform.position) > destroyDistance)
            {
                child.gameObject.SetActive(false);
            }
        }    
    }
}
