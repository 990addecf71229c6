/*
 * Mirrors the object along the chosen axes while its world Z rotation lies strictly between 90 and
 * 270 degrees, and restores the initial scale outside that range. The scale stored in Start is the
 * reference on every frame, so flips never accumulate.
 */
using UnityEngine;

public class ScaleBasedOnRotation : MonoBehaviour
{
    public bool invertX = true;
    public bool invertY, invertZ;
    private Vector3 initialScale;

    void Start()
    {
        initialScale = transform.localScale;
    }

    void Update()
    {
        // eulerAngles.z is reported in the 0–360 range, so 120° flips the object while −60°, read
        // as 300°, does not.
        float zRotation = transform.eulerAngles.z;

        Vector3 newScale = initialScale;

        // When the Z rotation is within 90° to 270°, we want to invert the scale.
        if (zRotation > 90f && zRotation < 270f)
        {
            if (invertX)
                newScale.x = -initialScale.x;
            if (invertY)
                newScale.y = -initialScale.y;
            if (invertZ)
                newScale.z = -initialScale.z;
        }
        else
        {
            if (invertX)
                newScale.x = initialScale.x;
            if (invertY)
                newScale.y = initialScale.y;
            if (invertZ)
                newScale.z = initialScale.z;
        }

        transform.localScale = newScale;
    }
}
