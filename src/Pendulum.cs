/*
 * Swings the object about its starting local rotation. Each physics tick takes the sine of fixed
 * time times Speed plus a phase, scales it by Treshold degrees, and adds the result to the chosen
 * axes. The random phase from Start keeps several pendulums out of step.
 */
using UnityEngine;

public class Pendulum : MonoBehaviour
{
    public float CurrentValue;
    public float Speed = 1;
    public float Additor;
    public float Treshold = 15;
    public bool RandomAdditor = true;
    public bool X;
    public bool Y;
    public bool Z = true;
    public Vector3 StartRotation;
    // Start is called before the first frame update
    void Start()
    {
        StartRotation = transform.localEulerAngles;
        if (RandomAdditor)
            Additor = Random.Range(-1f, 1f);
    }

    void FixedUpdate()
    {
        // With Treshold 15 the angle runs from −15 to 15 degrees, and Speed 1 gives one full swing
        // every 2π seconds.
        CurrentValue = Mathf.Sin(Additor + (Time.fixedTime * Speed)) * Treshold;
        Vector3 swing = new Vector3();
        if (X)
        {
            swing.x = CurrentValue;
        }
        if (Y)
        {
            swing.y = CurrentValue;
        }
        if (Z)
        {
            swing.z = CurrentValue;
        }

        transform.localEulerAngles = StartRotation + swing; // swinging about its own start rotation
    }
}
