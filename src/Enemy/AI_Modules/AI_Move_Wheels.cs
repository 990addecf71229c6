/*
 * Drives a vehicle toward the AI's target by turning on HingeJoint wheel motors, in 3D physics
 * only. When the target is farther than ToClose in x/y, the offset to it is cleaned up by per-axis
 * tolerance and scaling, and the sign of its x component picks forward or reverse TargetSpeed.
 * Otherwise every wheel gets speed 0 at full Force, which holds it still.
 */
using UnityEngine;
using Sollevik.Core.Math;

public class AI_Move_Wheels : AI_Base
{
    public HingeJoint[] Wheels;
    public Vector3 NoRotationAxisFactor = new Vector3(1,1,1);
    public Vector3 NoMovementAxisTolerance = new Vector3(0.1f, 0.1f, 0.1f);
    public float TargetSpeed;
    public float Force;
    public float ToClose;
    public override void AIUpdate()
    {
        if (AI._Target == null)
            return;
        if (AI.UsePhysics3D)
        {
            float speed = 0f;
            float _Force = Force;
            // The distance check uses only x and y.
            if (!((Vector2)AI._Target.transform.position).IsInRange((Vector2)this.transform.position, ToClose))
            {
                Vector3 dir = AI._Target.transform.position - AI._Rigidbody.position;
                if (Mathf.Abs(dir.x) < NoMovementAxisTolerance.x)
                    dir.x = 0f;
                if (Mathf.Abs(dir.y) < NoMovementAxisTolerance.y)
                    dir.y = 0f;
                if (Mathf.Abs(dir.z) < NoMovementAxisTolerance.z)
                    dir.z = 0f;

                // Scaling after the tolerance lets an axis be switched off. An x factor of 0 makes
                // dir.x 0, so speed stays 0.
                dir.Scale(NoRotationAxisFactor);

                if (dir.x > 0f)
                {
                    speed = TargetSpeed;
                    _Force = Force;
                }
                else if (dir.x < 0f)
                {
                    speed = -TargetSpeed;
                    _Force = Force;
                }
            }


            // JointMotor is a struct, so each copy is edited and then assigned back to the joint.
            for (int i = 0; i < Wheels.Length; i++)
            {
                var m = Wheels[i].motor;
                m.targetVelocity = speed;
                m.force = _Force;
                Wheels[i].useMotor = true;
                Wheels[i].motor = m;
            }
        }
    }
}
