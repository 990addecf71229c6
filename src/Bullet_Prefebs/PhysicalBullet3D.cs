/*
 * A 3D bullet with two modes. By default, scripted movement stops at the first collision. With
 * StartPhysical, it moves once by MovePosition, gets one force along its right axis, and then
 * hands over to physics. While it touches something and is alive, it calls Hit on contact at
 * intervals. ResetVariables clears the counters, flags, rotation and velocities so the pooled
 * instance starts fresh.
 */
using UnityEngine;

[RequireComponent(typeof(GameobjectData))]
public class PhysicalBullet3D : BulletScript
{
    public bool StartPhysical;
    bool didcollide = false;
    bool movementEnabled = true;

    int collisions = 0;

    private void OnCollisionEnter(Collision col)
    {
        didcollide = true;
    }

    private void OnCollisionStay(Collision col)
    {
        // A dead bullet stops dealing contact damage even if it is still touching something.
        if (_ObjectData.Health <= 0)
        {
            return;
        }
        //Deal Damage every 10 Frames
        if (collisions % 10 == 0)
        {
            Hit(col.gameObject);
        }
        collisions++;
    }

    public override void BulletMovement()
    {
        // With StartPhysical a collision does not stop movement; movementEnabled controls it
        // instead.
        if (didcollide && !StartPhysical)
        {
            return;
        }

        if (!movementEnabled)
        {
            return;
        }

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

        if (StartPhysical)
        {
            _RigidBody.AddForce(transform.right * moveSpeed * 30 * _RigidBody.mass, ForceMode.Force);
            // After the single push, later calls return early, so the force is applied only once
            // per life.
            movementEnabled = false;
        }
    }

    protected override void ResetVariables()
    {
        collisions = 0;
        didcollide = false;
        movementEnabled = true;

        // Rotation is reset because physics may have spun the bullet during its previous life.
        transform.rotation = Quaternion.identity;
        if (_RigidBody)
        {
            _RigidBody.velocity = Vector3.zero;
            _RigidBody.angularVelocity = Vector3.zero;
        }
    }
}
