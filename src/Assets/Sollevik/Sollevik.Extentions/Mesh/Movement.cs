/// <summary>
/// Provides movement to objects.
/// </summary>
using System;
using UnityEngine;

/// <summary>
/// <para>  Class that provides a simple 2D movement interface.  </para>
/// <para>  Each method that accepts an objects as a parameter is a helper method, with the methods that specifically use the target type are the main methods.  </para>
/// <para>  The methods are suitable for projectiles and vehicles.s </para>
/// </summary>
public static class Movement
{
    /// <summary>
    /// <para> Rotate a rigidbody towards target gameobject with a lerping value. Requires the 2D rotatingObject to have its rotation constrained.</para>
    /// </summary>
    /// <param name="rotatingObject">Game Object that you want to rotate.</param>
    /// <param name="target">Target gameobject that your rotatingObject will look at.</param>
    /// <param name="speed">The rotation lerping step value.</param>
    public static void RotateTowardsObject(GameObject rotatingObject, GameObject target, float speed = 0.1f)
    {
        // Only X and Y are used. The object turns about Z so its local +X faces the target, the
        // axis the move methods push along; e.g. a target straight above gives 90 degrees.
        Vector3 vectorToTarget = target.gameObject.transform.position - rotatingObject.transform.position;
        Vector2 directionToTarget = new Vector2(vectorToTarget.x, vectorToTarget.y);
        // Atan2(0, 0) is 0, so a target at the same position turns the object toward +X.
        float angle = Mathf.Atan2(directionToTarget.y, directionToTarget.x) * Mathf.Rad2Deg;
        Quaternion q = Quaternion.Euler(0, 0, angle);
        // speed is the Slerp fraction per call: 0.1 closes 10% of the remaining angle each time,
        // so the turn rate depends on call frequency, and 1 snaps.
        rotatingObject.transform.rotation = Quaternion.Slerp(rotatingObject.transform.rotation, q, speed);
    }
    /// <summary>
    /// Rotate a rigidbody towards target location (Vector2) with a lerping value. Requires the 2D rotatingObject to have its rotation constrained.
    /// </summary>
    /// <param name="rotatingObject">Game Object that you want to rotate.</param>
    /// <param name="target">Target position, turning the object will be based on this vector</param>
    /// <param name="speed">The rotation lerping step value.</param>
    public static void RotateTowardsObject(GameObject rotatingObject, Vector2 target, float speed = 0.1f)
    {
        // The Vector2 target gets z = 0; only the x and y difference matters.
        Vector3 vectorToTarget = (Vector3)target - rotatingObject.transform.position;
        Vector2 directionToTarget = new Vector2(vectorToTarget.x, vectorToTarget.y);
        float angle = Mathf.Atan2(directionToTarget.y, directionToTarget.x) * Mathf.Rad2Deg;
        Quaternion q = Quaternion.Euler(0, 0, angle);
        rotatingObject.transform.rotation = Quaternion.Slerp(rotatingObject.transform.rotation, q, speed);
    }
    /// <summary>
    /// Rotate a rigidbody towards target location (Vector2) with a lerping value. Requires the 2D rotatingObject to have its rotation constrained.
    /// </summary>
    /// <param name="rotatingObject">Game Object that you want to rotate.</param>
    /// <param name="target">Target position, turning the object will be based on this vector</param>
    /// <param name="speed">The rotation lerping step value.</param>
    public static void RotateTowardsObject(Rigidbody2D rotatingObject, Vector2 target, float speed = 0.1f)
    {
        Vector3 vectorToTarget = (Vector3)target - rotatingObject.transform.position;
        Vector2 directionToTarget = new Vector2(vectorToTarget.x, vectorToTarget.y);
        float angle = Mathf.Atan2(directionToTarget.y, directionToTarget.x) * Mathf.Rad2Deg;

        //Smoothly lerp between the current angle and the target angle
        angle = Quaternion.Slerp(rotatingObject.transform.rotation, Quaternion.Euler(0, 0, angle), speed).eulerAngles.z;

        // Rigidbody2D.MoveRotation takes degrees and applies the rotation through the physics
        // step.
        rotatingObject.MoveRotation(angle);
    }
    /// <summary>
    /// Rotate a rigidbody towards target location (Vector2) with a lerping value. Requires the 2D rotatingObject to have its rotation constrained.
    /// </summary>
    /// <param name="rotatingObject">Game Object that you want to rotate.</param>
    /// <param name="target">Target position, turning the object will be based on this vector</param>
    /// <param name="speed">The rotation lerping step value.</param>
    public static void RotateTowardsObject(Rigidbody rotatingObject, Vector2 target, float speed = 0.1f)
    {
        Vector3 vectorToTarget = (Vector3)target - rotatingObject.transform.position;
        Vector2 directionToTarget = new Vector2(vectorToTarget.x, vectorToTarget.y);
        float angle = Mathf.Atan2(directionToTarget.y, directionToTarget.x) * Mathf.Rad2Deg;
        //Smoothly lerp between the current angle and the target angle
        angle = Quaternion.Slerp(rotatingObject.transform.rotation, Quaternion.Euler(0, 0, angle), speed).eulerAngles.z;
        // Only the Z Euler angle of the blend is kept, so any X or Y rotation the body had is
        // dropped.
        Quaternion q = Quaternion.Euler(0, 0, angle);
        rotatingObject.MoveRotation(q);
    }
    /// <summary>
    /// Rotate a rigidbody towards target angle  with a lerping value. Requires the 2D rotatingObject to have its rotation constrained.    
    /// </summary>
    /// <param name="rotatingObject">Game Object that you want to rotate.</param>
    /// <param name="angle">Target angle</param>
    /// <param name="speed">The rotation lerping step value.</param>
    public static void RotateTowardsObject(Rigidbody rotatingObject,float angle, float speed = 0.1f)
    {
        //Smoothly lerp between the current angle and the target angle
        angle = Quaternion.Slerp(rotatingObject.transform.rotation, Quaternion.Euler(0, 0, angle), speed).eulerAngles.z;
        // angle is in degrees about Z, rebuilt Z-only as above.
        Quaternion q = Quaternion.Euler(0, 0, angle);
        rotatingObject.MoveRotation(q);
    }
    /// <summary>
    /// Move the 2D constantforce object towards gameobject returning it.
    /// </summary>
    /// <param name="movingObj">Constantforce object.</param>
    /// <param name="target">Target gameobject that it shall move to</param>
    /// <param name="movespeed">Speed that the object overcomes in a constant way.</param>
    /// <param name="rotationspeed">The rotation lerping step value</param>
    public static void MoveTowardsObject(GameObject movingObj, GameObject target, float movespeed = 100, float rotationspeed = 0.1f)
    {
        RotateTowardsObject(movingObj, target, rotationspeed);
        // Without a ConstantForce2D, GetComponent returns null and this assignment throws.
        // relativeForce persists, so one call keeps pushing along local +X until Stop clears it.
        movingObj.GetComponent<ConstantForce2D>().relativeForce = new Vector2(movespeed, 0);
    }
    /// <summary>
    /// Move the 2D constantforce object towards target location.
    /// </summary>
    /// <param name="movingObj">Constantforce object.</param>
    /// <param name="target">Target vector2 position</param>
    /// <param name="movespeed">Speed that the object overcomes in a constant way.</param>
    /// <param name="rotationspeed">The rotation lerping step value</param>
    public static void MoveTowardsObject(GameObject movingObj, Vector2 target, float movespeed = 100, float rotationspeed = 0.1f)
    {
        RotateTowardsObject(movingObj, target, rotationspeed);
        // Same persistent push; e.g. movespeed 100 sets 100 along local +X.
        movingObj.GetComponent<ConstantForce2D>().relativeForce = new Vector2(movespeed, 0);
    }
    /// <summary>
    /// Move the 2D rigidbody object towards gameobject returning it.
    /// </summary>
    /// <param name="movingObj">2D Rigidbody object.</param>
    /// <param name="target">Target gameobject that it shall move to</param>
    /// <param name="movespeed">Speed that the object overcomes in a constant way.</param>
    /// <param name="rotationspeed">The rotation lerping step value</param>
    public static void MoveTowardsObject(Rigidbody2D movingObj, GameObject target, float movespeed = 100, float rotationspeed = 0.1f)
    {
        // The turn goes through the transform, not through the body.
        RotateTowardsObject(movingObj.gameObject, target, rotationspeed);
        // AddRelativeForce lasts one physics step, so unlike ConstantForce2D it must be called
        // again each step to keep pushing.
        movingObj.AddRelativeForce(new Vector2(movespeed, 0));
    }
    /// <summary>
    /// Move the 3D rigidbody object towards gameobject returning it.
    /// </summary>
    /// <param name="movingObj">3D Rigidbody object.</param>
    /// <param name="target">Target gameobject that it shall move to</param>
    /// <param name="movespeed">Speed that the object overcomes in a constant way.</param>
    /// <param name="rotationspeed">The rotation lerping step value</param>
    public static void MoveTowardsObject(Rigidbody movingObj, GameObject target, float movespeed = 100, float rotationspeed = 0.1f)
    {
        RotateTowardsObject(movingObj.gameObject, target, rotationspeed);
        // The Vector2 converts to a Vector3 with z = 0.
        movingObj.AddRelativeForce(new Vector2(movespeed, 0));
    }
    /// <summary>
    /// Move the 2D rigidbody object towards target location.
    /// </summary>
    /// <param name="movingObj">2D Rigidbody object.</param>
    /// <param name="target">Target vector2 position</param>
    /// <param name="movespeed">Speed that the object overcomes in a constant way.</param>
    /// <param name="rotationspeed">The rotation lerping step value</param>
    public static void MoveTowardsObject(Rigidbody2D movingObj, Vector2 target, float movespeed = 100, float rotationspeed = 0.1f)
    {
        RotateTowardsObject(movingObj.gameObject, target, rotationspeed);
        movingObj.AddRelativeForce(new Vector2(movespeed, 0));
    }
    /// <summary>
    /// Move the 3D rigidbody object towards target location.
    /// </summary>
    /// <param name="movingObj">3D Rigidbody object.</param>
    /// <param name="target">Target vector3 position</param>
    /// <param name="movespeed">Speed that the object overcomes in a constant way.</param>
    /// <param name="rotationspeed">The rotation lerping step value</param>
    public static void MoveTowardsObject(Rigidbody movingObj,Vector3 target,float movespeed = 100,float rotationspeed = 0.1f)
    {
        // target converts to Vector2, so this resolves to the GameObject, Vector2 overload and z
        // is ignored.
        RotateTowardsObject(movingObj.gameObject, target, rotationspeed);
        movingObj.AddRelativeForce(new Vector3(movespeed, 0, 0));
    }
    /// <summary>
    /// Move the 2D constantforce backwards from its rotation.
    /// </summary>
    /// <param name="movingObj">Constantforce object.</param>
    /// <param name="target">Target gameobject that it shall move to</param>
    /// <param name="movespeed">Speed that the object overcomes in a constant way.</param>
    /// <param name="rotationspeed">The rotation lerping step value</param>
    public static void MoveBackwardsObject(GameObject movingObj, GameObject target, float movespeed = 100, float rotationspeed = 0.05f)
    {
        RotateTowardsObject(movingObj, target, rotationspeed);
        // Negative relativeForce pushes along local -X while the object keeps turning toward the
        // target, so it backs away facing it. The default turn fraction 0.05 is half that of the
        // other moves.
        movingObj.GetComponent<ConstantForce2D>().relativeForce = new Vector2(-movespeed, 0);
    }
    /// <summary>
    /// Move the 2D constantforce object towards target location without rotating itself. Normalizing the vector as the constantforce automatically applies the strength on both axis. Intended to be used with the joystick movement method.
    /// </summary>
    /// <param name="movingObj">Constantforce object.</param>
    /// <param name="dist">Target vector2 position, that the object shall be moved to.</param>
    /// <param name="speed">Speed that the object overcomes in a constant way.</param>
    public static void MoveNoRotation(GameObject movingObj, Vector2 dist, float speed)
    {
        // force is in world space, so facing does not matter. Normalizing makes speed the
        // magnitude, and a zero dist gives zero force.
        movingObj.GetComponent<ConstantForce2D>().force = dist.normalized * speed;
    }
    /// <summary>
    /// Move the 2D rigidbody object towards target location without rotating itself. Normalizing the vector as the constantforce automatically applies the strength on both axis. Intended to be used with the joystick movement method.
    /// </summary>
    /// <param name="movingObj">2D Rigidbody object.</param>
    /// <param name="dist">Target vector2 position, that the object shall be moved to.</param>
    /// <param name="speed">Speed that the object overcomes in a constant way.</param>
    public static void MoveNoRotation(Rigidbody2D movingObj, Vector2 dist, float speed)
    {
        // One physics step only, as with AddRelativeForce.
        movingObj.AddForce(dist.normalized * speed);
    }
    /// <summary>
    /// Move the 3D rigidbody object towards target location without rotating itself. Normalizing the vector as the constantforce automatically applies the strength on both axis. Intended to be used with the joystick movement method.
    /// </summary>
    /// <param name="movingObj">2D Rigidbody object.</param>
    /// <param name="dist">Target vector2 position, that the object shall be moved to.</param>
    /// <param name="speed">Speed that the object overcomes in a constant way.</param>
    public static void MoveNoRotation(Rigidbody movingObj, Vector2 dist, float speed)
    {
        movingObj.AddForce(dist.normalized * speed);
    }
    /// <summary>
    /// Move the 3D rigidbody or kinematic object towards target location without rotating itself. Normalizing the vector as the constantforce automatically applies the strength on both axis. Intended to be used with the joystick movement method.
    /// </summary>
    /// <param name="movingObj">2D Rigidbody object.</param>
    /// <param name="dist">Target vector2 position, that the object shall be moved to.</param>
    /// <param name="speed">Speed that the object overcomes in a constant way.</param>
    public static void MoveNoRotation(Rigidbody movingObj, Vector3 dist, float speed,bool normalized = true)
    {
        // With normalized false, the length of dist scales the move as well.
        if (normalized)
            dist = dist.normalized;

        // Kinematic bodies ignore forces and are moved directly by dist × speed / 100 per call;
        // e.g. a unit dist at speed 100 moves 1 unit.
        if (movingObj.isKinematic)
            movingObj.MovePosition(movingObj.position + dist * speed / 100);
        else 
            movingObj.AddForce(dist * speed);
    }
    /// <summary>
    /// Stop the overall movement by removing all forces. Forces accept vector3, so the 2D object movement will be converted to x and y axis.
    /// </summary>
    /// <param name="movingObj">The moving object.</param>
    public static void Stop(GameObject movingObj)
    {
        // Only constant forces are zeroed; velocity the body already has is left unchanged. Each
        // component is checked on its own, so an object with either one is handled.
        if (movingObj.GetComponent<ConstantForce2D>())
        {
            movingObj.GetComponent<ConstantForce2D>().force = new Vector2(0, 0);
            movingObj.GetComponent<ConstantForce2D>().relativeForce = new Vector2(0, 0);
        }
        if (movingObj.GetComponent<ConstantForce>())
        {
            movingObj.GetComponent<ConstantForce>().force = new Vector2(0, 0);
            movingObj.GetComponent<ConstantForce>().relativeForce = new Vector3(0, 0);
        }
    }
}
