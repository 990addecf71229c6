/*
 * On a 2D collision, moves the object to the first contact point, keeping its own z, and then
 * reports the hit to its BulletScript.
 */
using UnityEngine;

public class MoveToCollisionPoint : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D col)
    {
        Vector3 contactPoint = col.contacts[0].point;
        contactPoint.z = transform.position.z;
        transform.position = contactPoint;
        GetComponent<BulletScript>().Hit(col.gameObject);
    }
}
