using System.Collections;
using UnityEngine;

// One bead of a rosary: its place in the prayer's sequence, its body, and the camera move that frames it.
public class RosaryElement : MonoBehaviour
{
    public int PrayerSequenceIndex;
    public Rigidbody RigidBody;
    public float FocusDistance = 2f;

    // The camera follows one bead at a time: a new focus stops the move to the previous bead.
    static RosaryElement focused;
    static Coroutine focusing;

    private void Awake()
    {
        if (!RigidBody)
            RigidBody = GetComponent<Rigidbody>();
    }

    public void FocusCamera(Camera camera, float seconds)
    {
        if (focused && focusing != null)
            focused.StopCoroutine(focusing);
        focused = this;
        focusing = StartCoroutine(Focus(camera.transform, seconds));
    }

    // Moves the camera over the given time in front of the bead (along the rosary's back axis), looking at it.
    IEnumerator Focus(Transform camera, float seconds)
    {
        Vector3 startPosition = camera.position;
        Quaternion startRotation = camera.rotation;
        for (float t = 0; t < seconds; t += Time.deltaTime)
        {
            float k = t / seconds;
            camera.position = Vector3.Lerp(startPosition, transform.position - Vector3.forward * FocusDistance, k);
            camera.rotation = Quaternion.Slerp(startRotation, Quaternion.LookRotation(Vector3.forward), k);
            yield return null;
        }
        camera.position = transform.position - Vector3.forward * FocusDistance;
        camera.rotation = Quaternion.LookRotation(Vector3.forward);
    }
}
