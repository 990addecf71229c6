/*
 * A 2D bullet that moves by MovePosition every fixed step until its first collision. It then gets
 * a single forward push and leaves all further motion to the physics engine. didcollide latches
 * that switch, and ResetVariables clears it when the pooled bullet is reused.
 */
using UnityEngine;

[RequireComponent(typeof(GameobjectData))]
public class PhysicalBullet2D : BulletScript
{
    bool didcollide = false;
    private void OnCollisionEnter2D(Collision2D col)
    {
        if (didcollide)
        {
            return;
        }
        // The force is scaled by mass so the push gives the same acceleration for any mass; for
        // example, moveSpeed 1 and mass 2 give a force of 60, which is an acceleration of 30.
        _RigidBody2D.AddRelativeForce(new Vector2(1, 0) * moveSpeed * 30 * _RigidBody2D.mass, ForceMode2D.Force);
        didcollide = true;

    }

    public override void BulletMovement()
    {
        if (didcollide)
        {
            return;
        }
        if (OrbitsOrigin)
        {
            Rigidbody2D bullet = _RigidBody2D;

            if (Origin)
            {
                Vector3 directiontoOrigin = Origin.transform.position - bullet.transform.position;
                float strength = 0.01f * Force;
                movement += directiontoOrigin.normalized * strength;
            }
        }

        // Overwritten every step, so scripted spin replaces any rotation the physics engine would
        // add.
        _RigidBody2D.angularVelocity = angularSpeed;

        _RigidBody2D.MovePosition(transform.position + movement);
    }

    protected override void ResetVariables()
    {
        didcollide = false;
    }
}
