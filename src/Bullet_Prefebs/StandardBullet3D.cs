/*
 * A 3D bullet moved by MovePosition each fixed step, with an optional pull toward its origin. On
 * impact, a non-bullet object ends its life unless it is Piercing. A PhysicalBullet3D is made to
 * hit this bullet back, and other bullets do not stop it.
 */
using UnityEngine;

[RequireComponent(typeof(GameobjectData))]
public class StandardBullet3D : BulletScript
{
    public bool Piercing = false;
    protected override void ImpactBehaviour(GameObject collidedobj)
    {
        var objectbullet = collidedobj.GetComponent<BulletScript>();
        if (!objectbullet)
        {
            // Piercing bullets keep flying through objects that are not bullets until their
            // lifetime runs out.
            if (!Piercing)
            {
                currentLifetime = 0;
            }
        }
        else
        {
            // Makes the physical bullet run its own Hit against this one, so damage goes both
            // ways; this bullet's lifetime is not ended here.
            if (objectbullet is PhysicalBullet3D)
            {
                ((PhysicalBullet3D)objectbullet).Hit(gameObject);
            }
        }
    }

    public override void BulletMovement()
    {
        if (OrbitsOrigin)
        {
            Rigidbody bullet = _RigidBody;

            if (Origin)
            {
                Vector3 directiontoOrigin = Origin.transform.position - bullet.transform.position;
                float strength = 0.01f * Force;
                movement += directiontoOrigin.normalized * strength;
            }
        }

        _RigidBody.angularVelocity = angularDirection * angularSpeed;

        _RigidBody.MovePosition(transform.position + movement);
    }
}
