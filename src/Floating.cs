/*
 * Moves the object around its starting position along a looped curve. Each physics tick adds
 * Density to an angle, and Generation turns that angle into an offset in the XY plane whose radius
 * is modulated by a cosine built from a and b. The editor gizmo draws the same curve for one 0–360
 * sweep.
 */
using UnityEngine;

public class Floating : MonoBehaviour
{
    public float Density = 1;
    public float Radius = 3;
    public float CurrentValue;
    Vector3 StartPosition;

    public float a;
    public float b;

    void Start()
    {
        StartPosition = transform.position;
    }

    void FixedUpdate()
    {
        CurrentValue += Density;
        transform.position = StartPosition + Generation(CurrentValue);

        if (CurrentValue >= 360)
        {
            CurrentValue -= 360;
        }
    }

    public Vector3 Generation(float Angle)
    {
        // The modulation frequency is b / (a / 1000), so with a = 1000 and b = 2 this is cos(2 *
        // Angle). Angle goes to Mathf.Cos and Sin as radians even though it wraps at 360.
        float cosvalue = Mathf.Cos(Angle * b / (a / 1000));
        float scal = 1f * cosvalue;
        float RadiusFactor = Radius * scal;
        float newZ = RadiusFactor * Mathf.Cos(Angle);
        float newY = RadiusFactor * Mathf.Sin(Angle);
        return new Vector3(newZ, newY, 0);
    }

    // Draws a curve visually in the editor to better understand the effect.
    void OnDrawGizmosSelected()
    {
        if (Density <= 0)
            return;
        float step = Density;

        // Steps below 0.1 are raised to 0.1, which caps the gizmo loop at 3600 segments.
        if (Density <= 0.1)
            step = 0.1f;

        for (float i = 0; i < 360; i += step)
        {
            Gizmos.DrawLine(transform.position + Generation(i - step), transform.position + Generation(i));
        }
    }
}
