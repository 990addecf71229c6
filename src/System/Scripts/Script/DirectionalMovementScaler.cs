/*
 * Stretches a transform toward maxScale as the ship moves faster along the transform's right axis,
 * and eases it back to minScale when the ship is still.
 */
using UnityEngine;

public class DirectionalMovementScaler : MonoBehaviour
{
    [Header("References")]
    public Transform targetTransform; // The object whose scale will be adjusted
    public ShipController shipController;

    [Header("Scaling")]
    public Vector3 minScale = Vector3.one;           // When not moving forward
    public Vector3 maxScale = Vector3.one * 2f;        // When moving fully forward

    [Header("Speed Settings")]
    public float maxSpeed = 10f;                       // Max movement speed to consider

    void Awake()
    {
        if (targetTransform == null)
            targetTransform = transform;
    }

    void Update()
    {
        Vector3 moveDir = shipController.movement;
        if (moveDir.sqrMagnitude < 0.0001f)
        {
            targetTransform.localScale = Vector3.Lerp(targetTransform.localScale, minScale, Time.deltaTime * 10f);
            return;
        }

        Vector3 normalizedDir = moveDir.normalized;
        // Clamp01 makes sideways or backward motion count as 0. Moving along right at speed 5 with
        // maxSpeed 10 gives a blend of 0.5, halfway from minScale to maxScale.
        float forwardAlignment = Mathf.Clamp01(Vector3.Dot(targetTransform.right, normalizedDir));

        float speedFactor = Mathf.Clamp01(moveDir.magnitude / maxSpeed);
        float blend = forwardAlignment * speedFactor;

        Vector3 targetScale = Vector3.Lerp(minScale, maxScale, blend);

        // Each frame closes a deltaTime×10 share of the remaining gap, about a sixth at 60 fps.
        targetTransform.localScale = Vector3.Lerp(targetTransform.localScale, targetScale, Time.deltaTime * 10f);
    }
}
