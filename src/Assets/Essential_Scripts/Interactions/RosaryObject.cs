/*
 * Pulls a chain of rigidbody elements back toward a rest pose stored relative to this object's
 * transform. Start records each element's local position and rotation. ResetPosition runs a
 * coroutine that applies spring-like forces each physics step and then snaps the bodies exactly
 * into place. FixedUpdate applies a similar pull continuously while SlowReset is on. Both match
 * bodies to stored poses by list order, and their forces add up if both run at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RosaryObject : MonoBehaviour
{
    public List<RosaryElement> RosaryElements = new List<RosaryElement>();
    public RosaryElement RootElement;

    public float SlowResetForce = 10f;
    public float SlowResetTorque = 10f;
    public bool SlowReset = false;

    private List<Vector3> InitialPositions = new List<Vector3>();
    private List<Quaternion> InitialRotations = new List<Quaternion>();

    private Coroutine resetRoutine;

    /// <summary>
    /// Editor-time numbering: selecting the object writes each element's list position into its
    /// PrayerSequenceIndex, which the prayer controller uses to look elements up.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        for (int i = 0; i < RosaryElements.Count; i++)
        {
            RosaryElements[i].PrayerSequenceIndex = i;
        }
    }

    void Start()
    {
        for (int i = 0; i < RosaryElements.Count; i++)
        {
            // Stored in local space, so the targets follow the object if it is later moved or
            // turned.
            InitialPositions.Add(transform.InverseTransformPoint(RosaryElements[i].transform.position));
            InitialRotations.Add(Quaternion.Inverse(transform.rotation) * RosaryElements[i].transform.rotation);
        }
    }

    public void ResetPosition(float seconds)
    {
        if (!gameObject.activeSelf) return;

        if (resetRoutine != null)
            StopCoroutine(resetRoutine);

        resetRoutine = StartCoroutine(ResetRoutine(seconds));
    }

    private IEnumerator ResetRoutine(float seconds)
    {
        // Stops at once if the stored poses do not line up with the element list, such as before
        // Start has run.
        if (RosaryElements.Count != InitialPositions.Count || RosaryElements.Count != InitialRotations.Count)
            yield break;

        float elapsed = 0f;
        bool allReached = false;

        while (!allReached)
        {
            elapsed += Time.fixedDeltaTime;
            allReached = true;

            for (int i = 0; i < RosaryElements.Count; i++)
            {
                if (RosaryElements[i] == null || RosaryElements[i].RigidBody == null) continue;

                Rigidbody rb = RosaryElements[i].RigidBody;
                Vector3 targetPos = transform.TransformPoint(InitialPositions[i]);
                Quaternion targetRot = transform.rotation * InitialRotations[i];

                Vector3 currentPosDiff = targetPos - rb.position;
                // Gain 10 on the offset, damped by half the current velocity: 0.2 units away at
                // rest gives an acceleration of 2.
                Vector3 desiredLinearVelocity = currentPosDiff * 10f;
                Vector3 linearVelocityError = desiredLinearVelocity - rb.velocity * 0.5f;

                rb.AddForce(linearVelocityError, ForceMode.Acceleration);

                Quaternion currentRotDiff = targetRot * Quaternion.Inverse(rb.rotation);
                currentRotDiff.ToAngleAxis(out float angle, out Vector3 axis);
                // ToAngleAxis yields 0 to 360 degrees; folding larger angles below zero makes the
                // torque take the shorter way round.
                if (angle > 180f) angle -= 360f;

                if (Mathf.Abs(angle) > 0.01f)
                {
                    Vector3 desiredAngularVelocity = axis * angle * Mathf.Deg2Rad * 10f;
                    Vector3 angularVelocityError = desiredAngularVelocity - rb.angularVelocity * 0.5f;

                    rb.AddTorque(angularVelocityError, ForceMode.Acceleration);
                }

                // Reached means within about 0.032 units (the root of 0.001) and 0.1 degrees; null
                // elements never keep the loop running.
                if (currentPosDiff.sqrMagnitude > 0.001f || Mathf.Abs(angle) > 0.1f)
                    allReached = false;
            }

            yield return new WaitForFixedUpdate();

            // Checked after the wait, so at least one physics step runs even with zero seconds;
            // elapsed grows by the fixed step each pass.
            if (elapsed > seconds) break;
        }

        // The final snap clears leftover motion and error whether the loop ended by reaching the
        // targets or by timing out.
        for (int i = 0; i < RosaryElements.Count; i++)
        {
            if (RosaryElements[i] != null && RosaryElements[i].RigidBody != null)
            {
                RosaryElements[i].RigidBody.velocity = Vector3.zero;
                RosaryElements[i].RigidBody.angularVelocity = Vector3.zero;

                RosaryElements[i].RigidBody.MovePosition(transform.TransformPoint(InitialPositions[i]));
                RosaryElements[i].RigidBody.MoveRotation(transform.rotation * InitialRotations[i]);
            }
        }

        resetRoutine = null;
    }

    public void UsePhysics(bool enabled)
    {
        foreach (Physics_ObjectDrag drag in GetComponentsInChildren<Physics_ObjectDrag>())
        {
            drag.enabled = enabled;
        }
    }

    private void FixedUpdate()
    {
        if (!SlowReset) return;

        for (int i = 0; i < RosaryElements.Count; i++)
        {
            if (RosaryElements[i] == null || RosaryElements[i].RigidBody == null) continue;

            Rigidbody rb = RosaryElements[i].RigidBody;
            Vector3 targetPos = transform.TransformPoint(InitialPositions[i]);
            Quaternion targetRot = transform.rotation * InitialRotations[i];

            // Position korrigieren
            Vector3 posDiff = (targetPos - rb.position) * SlowResetForce;
            // Same damping as the reset routine but with adjustable gain: SlowResetForce 10, 0.1
            // units off and velocity 0.4 toward the target give 1 - 0.2 = 0.8.
            Vector3 posVelError = posDiff - rb.velocity * 0.5f;

            rb.AddForce(posVelError, ForceMode.Acceleration);

            // Rotation korrigieren
            Quaternion rotDiff = targetRot * Quaternion.Inverse(rb.rotation);
            rotDiff.ToAngleAxis(out float angle, out Vector3 axis);
            if (angle > 180f) angle -= 360f;

            if (Mathf.Abs(angle) > 0.01f)
            {
                Vector3 rotVelError = axis * angle * Mathf.Deg2Rad * SlowResetTorque - rb.angularVelocity * 0.5f;
                rb.AddTorque(rotVelError, ForceMode.Acceleration);
            }
        }
    }
}
