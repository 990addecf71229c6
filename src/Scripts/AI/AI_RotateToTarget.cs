/*
 * Turns the object toward the AI target at TurnSpeed times SpeedMultiplicator. With ApplyLimit it
 * keeps the object within AngleLimit degrees of the rotation recorded in AIStart.
 */
using Sollevik.Core.Math;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class AI_RotateToTarget : AI_Base
{
    public float AngleLimit = 45;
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

        Movement.RotateTowardsObject(this.gameObject, AI._Target.gameObject, AI.TurnSpeed * SpeedMultiplicator);

        if (ApplyLimit)
        {
            // Only a rotation past the limit is corrected. The relative rotation is clamped to
            // AngleLimit about its own axis, so the object stops at the edge instead of snapping
            // back to the start.
            if (Quaternion.Angle(transform.rotation, initialRotation) > AngleLimit)
            {
                Vector3 rotationAxis;
                float angle;
                var changerot = transform.rotation * Quaternion.Inverse(initialRotation);

                changerot.ToAngleAxis(out angle, out rotationAxis);
                angle = Mathf.Clamp(Mathf.DeltaAngle(0, angle), -AngleLimit, AngleLimit); // an angle past 180 is the other way round

                transform.rotation = Quaternion.AngleAxis(angle, rotationAxis) * initialRotation;
            }
        }
    }
}
