/*
 * Keeps a target zoom value, newsize. Update changes it from the scroll wheel and optional
 * joystick axes and clamps it to MinZoom..MaxZoom. FixedUpdate eases the camera toward it. The
 * quantity driven depends on setup, in this order: orthographic size; otherwise the orbit Distance
 * of RotateAroundTarget; otherwise the length of the FollowPlayer Offset. If none applies, it
 * moves the rigidbody directly along zoomdirection.
 */
using UnityEngine;
using ThisOtherThing.UI.Shapes;

[RequireComponent(typeof(Camera))]
public class Zoom : MonoBehaviour
{
    public float ScrollSpeed = 50f;
    public float MinZoom = 20f;
    public float MaxZoom = 60f;
    public Vector3 zoomdirection = new Vector3(0, 0, 1);

    public Camera cam;
    public RotateAroundTarget rotatingCamController;
    public FollowPlayer followPlayer;

    public bool Locked = false;
    public float newsize;

    public string PosJoystickAxis;

    public string NegJoystickAxis;

    public bool isColliding;
    // Use this for initialization
    void Start()
    {
        cam = GetComponent<Camera>();
        rotatingCamController = GetComponent<RotateAroundTarget>();
        followPlayer = GetComponent<FollowPlayer>();
        // These checks do not exclude each other, so the last one that applies sets the starting
        // value; an orthographic camera with FollowPlayer starts from the offset length.
        if (cam.orthographic)
        {
            newsize = cam.orthographicSize;
        }

        if (rotatingCamController)
        {
            newsize = rotatingCamController.Distance;
        }

        if (followPlayer)
        {
            newsize = followPlayer.Offset.magnitude;
        }
    }

    // Update is called once per frame
    float d;
    void Update()
    {
        d = Input.GetAxis("Mouse ScrollWheel");

        if (PosJoystickAxis != "")
        {
            // Joystick input is scaled down by 100 to match the scroll wheel's range;
            // NegJoystickAxis is read whenever PosJoystickAxis is set.
            d += Input.GetAxis(PosJoystickAxis) / 100;
            d -= Input.GetAxis(NegJoystickAxis) / 100;
        }

        if (!Locked)
        {
            // Overall, a scroll of 0.1 with ScrollSpeed 50 lowers newsize by 5, so scrolling up
            // zooms in.
            if (d != 0.0f)
            {
                newsize -= d * ScrollSpeed;
            }

            if (d != 0)
            {
                newsize += (d / 100) * ScrollSpeed;
            }

            if (d != 0)
            {
                newsize -= (d / 100) * ScrollSpeed;
            }

            // The clamp runs every unlocked frame, so an out-of-range value from ZoomTo is pulled
            // back into range on the next Update; while Locked it stays as set.
            newsize = Mathf.Clamp(newsize, MinZoom, MaxZoom);
        }
    }

    void FixedUpdate()
    {
        if (cam.orthographic)
        {
            // Covers 1% of the gap per fixed step, a much slower ease than the 5% used for
            // distance and offset.
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, newsize, 0.01f);
        }
        else
        {
            if (rotatingCamController)
            {
                // isColliding is set by this object's own collision callbacks; while the camera
                // touches something, the orbit distance is held.
                if (!isColliding)
                {
                    rotatingCamController.Distance = Mathf.Lerp(rotatingCamController.Distance, newsize, 0.05f);
                }
            }
            else
            {
                if (followPlayer)
                {
                    // Keeps the offset's direction and eases its length toward newsize; a zero
                    // Offset stays zero because its normalized form is zero.
                    followPlayer.Offset = Vector3.Lerp(followPlayer.Offset,followPlayer.Offset.normalized * newsize, 0.05f);
                }
                else
                {
                    // Casting to Vector4 sets w to 0, so the matrix applies only rotation and
                    // scale. This turns the local zoomdirection into a world direction, and the
                    // scroll value d from the last Update gives distance and sign. This path
                    // ignores newsize and its clamp, and it needs a Rigidbody on the camera.
                    cam.GetComponent<Rigidbody>().MovePosition(cam.transform.position + (Vector3)(cam.transform.localToWorldMatrix * (Vector4)zoomdirection * d));
                }
            }
        }
    }

    /// <summary>
    /// Not clamped here; Update's clamp applies unless Locked.
    /// </summary>
    public void ZoomTo(float Size)
    {
        newsize = Size;
    }

    public void ZoomMax()
    {
        newsize = MaxZoom;
    }

    private void OnCollisionStay(Collision collisionInfo)
    {
        isColliding = true;
    }

    private void OnCollisionExit(Collision collisionInfo)
    {
        isColliding = false;
    }
}
