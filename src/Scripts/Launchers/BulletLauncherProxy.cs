/*
 * Defines a secondary muzzle with two local points. GetPosition returns Offset in world space.
 * GetDirection returns the rotation that turns +X toward the world direction from Offset to
 * DirectionOffset. On an unrotated object, with Offset at the origin and DirectionOffset at
 * (0,1,0), that is 90 degrees about z.
 */
using UnityEngine;

public class BulletLauncherProxy : BulletLauncherModifier
{
    public Vector3 Offset;
    public Vector3 DirectionOffset;

    private void OnDrawGizmosSelected()
    {
        Matrix4x4 localToWorld = transform.localToWorldMatrix;
        Gizmos.DrawSphere(localToWorld.MultiplyPoint(Offset), 0.1f);
        Gizmos.DrawSphere(localToWorld.MultiplyPoint(DirectionOffset), 0.1f);
        Gizmos.DrawLine(localToWorld.MultiplyPoint(Offset), localToWorld.MultiplyPoint(DirectionOffset));
    }

    public Vector3 GetPosition()
    {
        Matrix4x4 localToWorld = transform.localToWorldMatrix;
        return localToWorld.MultiplyPoint(Offset);
    }

    public Quaternion GetDirection()
    {
        Matrix4x4 localToWorld = transform.localToWorldMatrix;
        var start = localToWorld.MultiplyPoint(Offset);
        var direction=(localToWorld.MultiplyPoint(DirectionOffset) - start).normalized;
        return Quaternion.FromToRotation(new Vector3(1,0,0), direction);
    }
}
