/*
 * Orbits a camera rigidbody around a target on a sphere of radius Distance. PosX sets the angle
 * around the vertical axis and PosY the angle from straight up. Both are driven by the mouse while
 * the right button is held and by optional joystick axes. FixedUpdate turns the angles into a
 * point around the target plus Offset and sphere-casts toward it to stop short of obstacles.
 * LateUpdate aims at the target, and Zoom may rewrite Distance.
 */
using UnityEngine;

public class RotateAroundTarget : MonoBehaviour
{
    public GameObject Target;
    public float RotateSpeed = 0.1f;
    public Vector3 Offset;
    public float Distance;
    /// <summary>
    /// With both angles at PI/2, the unit offset is (1, 0, 0), so the camera starts level with the
    /// target on its +x side.
    /// </summary>
    public float PosX = Mathf.PI / 2;
    public float PosY = Mathf.PI / 2;
    Rigidbody body;

    public string JoysticAxisX;
    public string JoysticAxisY;

    public LayerMask collisionMask;
    public float collisionoffset = 0.1f;
    public float collisionlerp = 0.1f;
    public float moveLerp = 0.5f;

    // Use this for initialization
    void Start()
    {
        body = GetComponent<Rigidbody>();
        if (Target == null)
        {
            // A target taken from the player is not aligned behind; only a target set beforehand
            // is aligned.
            Target = Player._Current;
        }
        else
        {
            AllignBehindTarget();
        }
    }

    void FixedUpdate()
    {
        if (Target == null)
        {
            Target = Player._Current;
            // The step in which a target is first found does not move the camera.
            return;
        }

        //Get intent
        Vector2 MouseIntent = new Vector2();
        if (Input.GetMouseButton(1))
        {
            MouseIntent.x = Input.GetAxis("Mouse X");
            MouseIntent.y = Input.GetAxis("Mouse Y");
        }

        Vector2 JoysticIntent = new Vector2();
        if (JoysticAxisX != "")
        {
            JoysticIntent.x = Input.GetAxis(JoysticAxisX);
            JoysticIntent.y = Input.GetAxis(JoysticAxisY);
        }

        // Mouse and joystick inputs add together, so using both at once turns the camera faster.
        PosX += MouseIntent.x * RotateSpeed + JoysticIntent.x * RotateSpeed;
        PosY += MouseIntent.y * RotateSpeed + JoysticIntent.y * RotateSpeed;
        // Keeps the polar angle just short of straight above (0) and straight below (PI) the
        // target.
        PosY = Mathf.Clamp(PosY, 0.1f, Mathf.PI - 0.01f);

        if (body)
        {
            //Calculated unit position
            Vector3 CalculatedPosition = new Vector3();
            // Spherical-to-Cartesian conversion with y up; for example, PosX 0 and PosY PI/2 give
            // (0, 0, 1), behind the target along +z.
            CalculatedPosition.z = Mathf.Cos(PosX) * Mathf.Sin(PosY);
            CalculatedPosition.x = Mathf.Sin(PosX) * Mathf.Sin(PosY);
            CalculatedPosition.y = Mathf.Cos(PosY);
            Vector3 orgPos = Target.transform.position + Offset;

            //Position offset
            Vector3 newpos = (CalculatedPosition * Distance);

            RaycastHit hit;

            Ray newRay = new Ray(orgPos, newpos);
            Debug.DrawRay(orgPos, newpos, Color.blue);

            // Casts a sphere of radius 0.1 from the target toward the desired spot, up to
            // Distance, to find the first obstacle in the way.
            if (Physics.SphereCast(newRay, 0.1f, out hit, Distance, collisionMask))
            {
                Debug.DrawLine(hit.point, hit.point + hit.normal);

                // Stops collisionoffset short of the hit along the ray, so the camera rests in
                // front of the obstacle and not inside it.
                var pointtogo = hit.point - newpos.normalized * collisionoffset;

                // Each step covers a fixed fraction of the gap; with collisionlerp 0.1, the camera
                // closes 10% of the distance per fixed step.
                var lerped = Vector3.Lerp(transform.position, pointtogo, collisionlerp);

                body.MovePosition(lerped);
            }
            else
            {
                //CALCULATED
                var lerped = Vector3.Lerp(transform.position, orgPos + newpos, moveLerp);
                body.MovePosition(lerped);

            }
        }
    }

    private void LateUpdate()
    {
        if (Target == null)
        {
            return;
        }

        if (body)
        {
            // Aims after movement each frame; like FixedUpdate, this needs a Rigidbody, so a
            // body-less object neither moves nor turns.
            transform.LookAt(Target.transform.position + Offset);
        }
    }

    public void AllignBehindTarget()
    {
        // Vector3.Angle is unsigned (0 to 180 degrees), so targets turned left or right by the
        // same amount give the same PosX.
        PosX = Vector3.Angle(Target.transform.right, new Vector3(1, 0, 0)) * Mathf.Deg2Rad;
    }

    public void ChangeTarget(GameObject Target)
    {
        this.Target = Target;
    }
}
