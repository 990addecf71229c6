/*
 * Lets the user drag this rigidbody with the left mouse button. A press whose raycast hits a
 * collider belonging to this object starts a drag at the object's current distance from the
 * camera. Holding the button sets the velocity toward the cursor point at that depth, and
 * releasing it restores gravity and stops the body. Gravity is off during the drag, and its
 * earlier setting is kept in hadGravity. HandleTouch mirrors the press, move and release steps for
 * the first touch.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]

public class Physics_ObjectDrag : MonoBehaviour
{
    [Header("Drag Settings")]
    public float dragSpeed = 10f;
    /// <summary>
    /// This is overwritten at the start of each drag with the distance from the camera to the
    /// object.
    /// </summary>
    public float dragDepth = 5f; // How far in front of the camera the object will be moved

    public Rigidbody rb;
    public Camera mainCamera;
    public bool isDragging = false;
    public Vector3 touchOffset;
    public bool hadGravity;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        mainCamera = Camera.main;
    }

    void Update()
    {
        HandleMouse();
    }

    void HandleMouse()
    {
        if (Input.GetMouseButtonDown(0))  // Left-click down
        {
            Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                // GetComponentInParent lets a hit on a child collider count, but only when the
                // first drag component found above it is this one, so each instance reacts only to
                // presses on itself.
                if (hit.collider.GetComponentInParent<Physics_ObjectDrag>() == this)
                {
                    isDragging = true;
                    dragDepth = Vector3.Distance(mainCamera.transform.position, transform.position);

                    // Capture the offset between the touch position and the object's position
                    Vector3 mouseWorldPos = mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, dragDepth));
                    // The offset keeps the grabbed point under the cursor, so the object does not
                    // jump to centre itself on the cursor when the drag begins.
                    touchOffset = transform.position - mouseWorldPos;

                    hadGravity = rb.useGravity;
                    rb.useGravity = false;
                }
            }
        }
        else if (Input.GetMouseButton(0) && isDragging)  // Dragging with left-click
        {
            // The target is recomputed every frame, so it follows both cursor and camera movement.
            Vector3 mouseWorldPosition = mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, dragDepth)) + touchOffset;
            Vector3 direction = mouseWorldPosition - transform.position;

            // Velocity is proportional to the gap: with dragSpeed 10 and the object 0.5 units from
            // the target it moves at 5 units per second, slowing as it closes in.
            rb.velocity = direction * dragSpeed;

        }
        else if (Input.GetMouseButtonUp(0) && isDragging)  // Left-click released
        {
            StopDragging();
        }
    }

    void HandleTouch()
    {
        // Only the first touch is read, and other fingers are ignored.
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            Vector3 touchPosition = touch.position;

            if (touch.phase == TouchPhase.Began)
            {
                Ray ray = mainCamera.ScreenPointToRay(touchPosition);
                if (Physics.Raycast(ray, out RaycastHit hit))
                {
                    if (hit.collider.GetComponentInParent<Physics_ObjectDrag>() == this)
                    {
                        isDragging = true;
                        dragDepth = Vector3.Distance(mainCamera.transform.position, transform.position);

                        // Capture the offset between the touch position and the object's position
                        Vector3 touchWorldPos = mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, dragDepth));
                        touchOffset = transform.position - touchWorldPos;

                        rb.useGravity = false;
                    }
                }
            }
            else if (touch.phase == TouchPhase.Moved && isDragging)
            {
                Vector3 mouseWorldPosition = mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, dragDepth)) + touchOffset;
                Vector3 direction = mouseWorldPosition - transform.position;

                // Set Rigidbody velocity to make it follow the touch movement
                rb.velocity = direction * dragSpeed;
            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                // Ending or cancelling a touch that never started a drag changes nothing.
                if (isDragging)
                {
                    StopDragging();
                }
            }
        }
    }

    void StopDragging()
    {
        isDragging = false;
        rb.useGravity = hadGravity;
        // Zeroing the velocity drops the object in place instead of throwing it at the last drag
        // speed.
        rb.velocity = Vector3.zero; // Stop the movement when released
    }
}
