/*
 * Static steering helpers for enemies moving in the x-y plane. The Rotate methods turn an object
 * about z so that its local +x axis points at a target. The Move methods add thrust to an EnemyAI,
 * either along local x into targetRelativeForce or in world space into targetForce. None of them
 * pushes a body directly: EnemyAI applies and then clears those sums in its fixed step, so several
 * calls in one step add up. Stop instead zeroes any ConstantForce components on the object.
 */
using System;
using Sollevik.Core.Math;
using UnityEngine;


public static class AIMovement
{
    #region Rotate Towards Given Object

    /// <summary>
    /// Turns at most speed*Time.deltaTime degrees per call, taking the shorter way across the 0/360
    /// wrap, so speed is in degrees per second. For example, from 350 toward 10 at 90 with a delta
    /// of 0.02, it reaches 351.8. Any x or y rotation is replaced by zero.
    /// </summary>
    public static void RotateTowardsAngle(GameObject rotatingObject, float targetAngle, float speed)
    {
        float angle = Mathf.MoveTowardsAngle(rotatingObject.transform.eulerAngles.z, targetAngle, speed * Time.deltaTime);
        rotatingObject.transform.rotation = Quaternion.Euler(0, 0, angle);
    }
    /// <summary>
    /// Atan2 of the offset gives the world angle that aims local +x at the target. Slerp covers the
    /// speed fraction of the remaining gap on each call, not per second: at 0.1 a 90-degree gap
    /// closes by 9 degrees, then 8.1, and so on, so the turn rate depends on how often this is
    /// called.
    /// </summary>
    public static void RotateTowardsObject(GameObject rotatingObject, GameObject target, float speed = 0.1f)
    {
        //Calculate Angle between objects
        Vector3 deltaPos = target.gameObject.transform.position - rotatingObject.transform.position;
        Vector2 targetPos = new Vector2(deltaPos.x, deltaPos.y);
        float targetAngle = Mathf.Atan2(targetPos.y, targetPos.x) * Mathf.Rad2Deg;

        //Create rotation with angle (z calculation)
        Quaternion targetRotation = Quaternion.Euler(0, 0, targetAngle);

        //smoothly rotate towards target rotation
        rotatingObject.transform.rotation = Quaternion.Slerp(rotatingObject.transform.rotation, targetRotation, speed);
    }

    /// <summary>
    /// Same turn toward a world point; the Vector2 subtraction leaves the offset's z at zero.
    /// </summary>
    public static void RotateTowardsObject(GameObject rotatingObject, Vector2 target, float speed = 0.1f)
    {
        //Calculate Angle between objects
        Vector3 deltaPos = target - (Vector2)rotatingObject.transform.position;
        Vector2 targetPos = new Vector2(deltaPos.x, deltaPos.y);
        float targetAngle = Mathf.Atan2(targetPos.y, targetPos.x) * Mathf.Rad2Deg;

        //Create rotation with angle (z calculation)
        Quaternion targetRotation = Quaternion.Euler(0, 0, targetAngle);

        //smoothly rotate towards target rotation
        rotatingObject.transform.rotation = Quaternion.Slerp(rotatingObject.transform.rotation, targetRotation, speed);
    }
    /// <summary>
    /// Blends as above, then passes only the resulting z angle to MoveRotation, so the physics body
    /// is turned rather than its transform being written.
    /// </summary>
    public static void RotateTowardsObject(Rigidbody2D rotatingObject, Vector2 target, float speed = 0.1f)
    {
        //Calculate Angle between objects
        Vector3 deltaPos = target - (Vector2)rotatingObject.transform.position;
        Vector2 targetPos = new Vector2(deltaPos.x, deltaPos.y);
        float targetAngle = Mathf.Atan2(targetPos.y, targetPos.x) * Mathf.Rad2Deg;
        //Create rotation with angle (z calculation)
        Quaternion targetRotation = Quaternion.Euler(0, 0, targetAngle);

        //smoothly rotate towards target rotation
        targetAngle = Quaternion.Slerp(rotatingObject.transform.rotation, targetRotation, speed).eulerAngles.z;
        rotatingObject.MoveRotation(targetAngle);
    }
    /// <summary>
    /// Rebuilds a z-only rotation from the blended angle, because the 3D MoveRotation takes a
    /// Quaternion.
    /// </summary>
    public static void RotateTowardsObject(Rigidbody rotatingObject, Vector2 target, float speed = 0.1f)
    {
        //Calculate Angle between objects
        Vector3 deltaPos = target - (Vector2)rotatingObject.transform.position;
        Vector2 targetPos = new Vector2(deltaPos.x, deltaPos.y);
        float targetAngle = Mathf.Atan2(targetPos.y, targetPos.x) * Mathf.Rad2Deg;
        //Create rotation with angle (z calculation)
        Quaternion SlerpTargetRotation = Quaternion.Euler(0, 0, targetAngle);

        //smoothly rotate towards target rotation
        targetAngle = Quaternion.Slerp(rotatingObject.transform.rotation, SlerpTargetRotation, speed).eulerAngles.z;
        Quaternion targetRotation = Quaternion.Euler(0, 0, targetAngle);
        rotatingObject.MoveRotation(targetRotation);
    }
    #endregion

    #region Move Towards Given Object

    /// <summary>
    /// Turns first, then adds movespeed along local x to targetRelativeForce. The thrust is summed
    /// until EnemyAI applies it, so two calls in one step double it.
    /// </summary>
    public static void MoveTowardsObject(EnemyAI ai, GameObject movingObj, GameObject target, float movespeed = 100, float rotationspeed = 0.1f)
    {
        RotateTowardsObject(movingObj, target, rotationspeed);
        ai.targetRelativeForce += new Vector3(movespeed, 0, 0);
    }
    public static void MoveTowardsObject(EnemyAI ai, GameObject movingObj, Vector2 target, float movespeed = 100, float rotationspeed = 0.1f)
    {
        RotateTowardsObject(movingObj, target, rotationspeed);
        ai.targetRelativeForce += new Vector3(movespeed, 0, 0);
    }

    /// <summary>
    /// The Rigidbody overloads turn through the GameObject's transform, not through MoveRotation.
    /// </summary>
    public static void MoveTowardsObject(EnemyAI ai, Rigidbody2D movingObj, GameObject target, float movespeed = 100, float rotationspeed = 0.1f)
    {
        RotateTowardsObject(movingObj.gameObject, target, rotationspeed);
        ai.targetRelativeForce += new Vector3(movespeed, 0, 0);
    }

    public static void MoveTowardsObject(EnemyAI ai, Rigidbody movingObj, GameObject target, float movespeed = 100, float rotationspeed = 0.1f)
    {
        RotateTowardsObject(movingObj.gameObject, target, rotationspeed);
        ai.targetRelativeForce += new Vector3(movespeed, 0, 0);
    }

    public static void MoveTowardsObject(EnemyAI ai, Rigidbody2D movingObj, Vector2 target, float movespeed = 100, float rotationspeed = 0.1f)
    {
        RotateTowardsObject(movingObj.gameObject, target, rotationspeed);
        ai.targetRelativeForce += new Vector3(movespeed, 0, 0);
    }

    /// <summary>
    /// The cast drops the target's z so the turn stays in the plane.
    /// </summary>
    public static void MoveTowardsObject(EnemyAI ai, Rigidbody movingObj, Vector3 target, float movespeed = 100, float rotationspeed = 0.1f)
    {
        RotateTowardsObject(movingObj.gameObject, (Vector2)target, rotationspeed);
        ai.targetRelativeForce += new Vector3(movespeed, 0, 0);
    }
    #endregion
    /// <summary>
    /// Same pattern, but with thrust along local -x and a slower default turn; the turn goes
    /// through Movement rather than this class.
    /// </summary>
    public static void MoveBackwardsObject(EnemyAI ai, GameObject movingObj, GameObject target, float movespeed = 100, float rotationspeed = 0.05f)
    {
        Movement.RotateTowardsObject(movingObj, target, rotationspeed);
        ai.targetRelativeForce += new Vector3(-movespeed, 0, 0);
    }
    /// <summary>
    /// Adds a world-space push to targetForce; movingObj is not read. dist only sets the direction,
    /// so (3,4) at speed 10 adds (6,8).
    /// </summary>
    public static void MoveNoRotation(EnemyAI ai, GameObject movingObj, Vector2 dist, float speed)
    {
        Vector3 dir = dist;
        ai.targetForce += dir.normalized * speed;
    }
    public static void MoveNoRotation(EnemyAI ai, Vector2 dist, float speed)
    {
        Vector3 dir = dist;
        ai.targetForce += dir.normalized * speed;
    }
    /// <summary>
    /// When normalized is false, the length of dist scales the push, so (3,4) at speed 10 adds
    /// (30,40). A zero dist adds nothing either way.
    /// </summary>
    public static void MoveNoRotation(EnemyAI ai, Vector3 dist, float speed, bool normalized = true)
    {
        if (normalized)
            dist = dist.normalized;
        ai.targetForce += dist * speed;
    }

    /// <summary>
    /// Only ConstantForce components are cleared; Rigidbody velocity and EnemyAI's accumulated
    /// forces are left as they are.
    /// </summary>
    public static void Stop(GameObject movingObj)
    {
        if (movingObj.GetComponent<ConstantForce2D>())
            movingObj.GetComponent<ConstantForce2D>().force = new Vector2(0, 0);
        if (movingObj.GetComponent<ConstantForce>())
            movingObj.GetComponent<ConstantForce>().force = new Vector2(0, 0);
    }
}
