using UnityEngine;

/// <summary>
/// Hangs this Rigidbody from anchor with a ConfigurableJoint. Rotation is free, and a linear limit
/// of ropeLength acts as the rope. Needs anchor and a Rigidbody on this object.
/// </summary>
public class Physics_Chandelier : MonoBehaviour
{
    public float ropeLength = 5f;
    public Rigidbody anchor;
    public bool calculateRopeLengthAtStart;
    public Vector3 anchorAttachWorld; // optional: if you want to attach to a specific world pos
    public Vector3 chandelierAttachLocal = Vector3.zero;
    public bool enableCollision;
    void Start()
    {
        if (calculateRopeLengthAtStart)
        {
            // Measured between the two transform positions, not between the attach points.
            ropeLength = Vector3.Distance(anchor.transform.position, transform.position);
        }
        Rigidbody rb = GetComponent<Rigidbody>();
        // Interpolation and continuous collision reduce visible jitter and passing through
        // colliders while swinging.
        rb.interpolation = RigidbodyInterpolation.Interpolate;
        rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

        // Extra solver iterations keep the joint from stretching under load.
        rb.solverIterations = 12;
        rb.solverVelocityIterations = 12;
        // Add ConfigurableJoint
        ConfigurableJoint joint = gameObject.AddComponent<ConfigurableJoint>();
        joint.connectedBody = anchor;

        // Allow free angular motion
        joint.angularXMotion = ConfigurableJointMotion.Free;
        joint.angularYMotion = ConfigurableJointMotion.Free;
        joint.angularZMotion = ConfigurableJointMotion.Free;

        // Allow linear motion within a radius (circular)
        joint.xMotion = ConfigurableJointMotion.Limited;
        joint.yMotion = ConfigurableJointMotion.Limited;
        joint.zMotion = ConfigurableJointMotion.Limited;
        // Set the connected anchor to anchorAttachWorld or the anchor's position if zero's
        joint.autoConfigureConnectedAnchor = false;
        joint.anchor = chandelierAttachLocal;
        // A zero vector means unset, so the world origin itself cannot be chosen as the attach
        // point.
        joint.connectedAnchor = anchor.transform.InverseTransformPoint(anchorAttachWorld == Vector3.zero ? anchor.transform.position : anchorAttachWorld);
        // Set linear limit
        SoftJointLimit limit = new SoftJointLimit();
        limit.limit = ropeLength;
        joint.linearLimit = limit;
        // Projection snaps the body back once it drifts past 0.01 units or 1 degree.
        joint.projectionMode = JointProjectionMode.PositionAndRotation;
        joint.projectionDistance = 0.01f; 
        joint.projectionAngle = 1f;
        joint.enableCollision = enableCollision;
    }

}
