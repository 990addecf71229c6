/*
 * Spins the object about z while a target exists, easing RotateSpeed toward TargetSpeed by
 * Acceleration per second. It can also hold the object within AngleLimit of the rotation recorded
 * in AIStart.
 */
using Sollevik.Core.Math;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class AI_RotateSimple : AI_Base
{

    public float AngleLimit = 45;
    public float RotateSpeed = 1;
    public float TargetSpeed = 5;
    public float Acceleration = 0.5f;
    public bool ApplyLimit;
    private Quaternion initialRotation;

    public override void AIStart()
    {
        base.AIStart();
        initialRotation = transform.rotation;
    }

    public override void AIUpdate()
    {
        if (AI._Target == null)
            return;

        RotateSpeed = Mathf.MoveTowards(RotateSpeed, TargetSpeed, Acceleration * Time.deltaTime);
        AIMovement.RotateTowardsAngle(this.gameObject, transform.eulerAngles.z + RotateSpeed, SpeedMultiplicator);

        if (ApplyLimit)
        {
            if (Quaternion.Angle(transform.rotation, initialRotation) > AngleLimit)
            {
                Vector3 rotationAxis;
                float angle;
                var changerot = transform.rotation * Quaternion.Inverse(initialRotation);

                // The change from the start rotation is split into an angle and an axis. With
                // AngleLimit 45 and a swing of 60 degrees, the object is rebuilt at 45 degrees
                // about that same axis.
                changerot.ToAngleAxis(out angle, out rotationAxis);
                angle = Mathf.Clamp(Mathf.DeltaAngle(0, angle), -AngleLimit, AngleLimit); // an angle past 180 is the other way round

                transform.rotation = Quaternion.AngleAxis(angle, rotationAxis) * initialRotation;
            }
        }
        
    }
}
