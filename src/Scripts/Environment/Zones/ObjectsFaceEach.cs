/*
 * Checks every frame whether two objects face each other. For each object, the angle between its
 * forward and the direction to the other must be within its limit, and either test can be switched
 * off. OnCorrect fires on the frame the condition becomes true, and again only after it has been
 * false in between.
 */
using UnityEngine;
using UnityEngine.Events;

public class ObjectsFaceEach : MonoBehaviour
{
    public Transform firstObject;
    public Transform secondObject;
    public float angletowardssecondobject;
    public float angletowardsfirstobject;
    public float anglebetweenforward;

    public float MaxAngleToSecond = 30;
    public bool AngleToSecondRequired = true;

    public float MaxAngleToFirst = 30;
    public bool AngleToFirstRequired = true;

    public UnityEvent OnCorrect;
    public bool IsCorrect;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Vector3.Angle returns 0 to 180 degrees. The first object pointing straight at the second
        // gives 0, and pointing directly away gives 180.
        angletowardssecondobject = Vector3.Angle(firstObject.transform.forward, (secondObject.position - (firstObject.transform.position)));
        angletowardsfirstobject = Vector3.Angle(secondObject.transform.forward, (firstObject.position - (secondObject.transform.position)));
        anglebetweenforward = Vector3.Angle(firstObject.transform.forward, secondObject.transform.forward);

        Debug.DrawLine(firstObject.position, firstObject.position + (firstObject.forward * 10));
        Debug.DrawLine(secondObject.position, secondObject.position + (secondObject.forward * 10));

        if (AngleToSecondRequired == true && angletowardssecondobject > MaxAngleToSecond)
        {
            IsCorrect = false;
            return;
        }

        if (AngleToFirstRequired == true && angletowardsfirstobject > MaxAngleToFirst)
        {
            IsCorrect = false;
            return;
        }

        // IsCorrect begins false unless set in the inspector, so objects that already face each
        // other fire OnCorrect on the first frame.
        if(IsCorrect == false)
            OnCorrect.Invoke();

        IsCorrect = true;
    }
}
