/*
 * A 2D bullet moved each fixed step by MovePosition along the movement vector that BulletScript
 * computes, optionally pulled toward its origin. ImpactBehaviour ends its life when it hits a
 * PhysicalBullet2D or any solid, non-trigger 2D collider.
 */
using UnityEngine;

[RequireComponent(typeof(GameobjectData))]
public class StandardBullet2D : BulletScript
{
    protected override void ImpactBehaviour(GameObject collidedobj)
    {
        if (collidedobj.GetComponent<BulletScript>() && collidedobj.GetComponent<PhysicalBullet2D>())
        {
            // Zero lifetime makes Hit ignore later contacts, and the next FixedUpdate decrement
            // expires the bullet.
            currentLifetime = 0;
        }

        if (collidedobj.GetComponent<Collider2D>())
        {
            if (!collidedobj.GetComponent<Collider2D>().isTrigger)
            {
                currentLifetime = 0;
            }
        }
    }

    public override void BulletMovement()
    {
        if (OrbitsOrigin)
        {
            Rigidbody2D bullet = _RigidBody2D;

            if (Origin)
            {
                Vector3 directiontoOrigin = Origin.transform.position - bullet.transform.position;
                // The pull is a fixed-length step toward the origin added each step; for example,
                // Force 5 adds 0.05 units per fixed step.
                float strength = 0.01f * Force;
                movement += directiontoOrigin.normalized * strength;
            }
        }

        _RigidBody2D.angularVelocity = angularSpeed;

        _RigidBody2D.MovePosition(transform.position + movement);
    }
}
