/*
 * On every physics step, finds the nearest assigned target and reports its closeness as 0 (far) to
 * 1 (near), scaled and offset, through a float event.
 */
using UnityEngine;
using UnityEngine.Events;


[System.Serializable]
public class UnityFloatEvent : UnityEvent<float> { };

public class DistanceMeasurement : MonoBehaviour
{
    public Transform[] targets;
    public float MaxDistance = 100f;
    [Header("Distance: 0 = far away, 1 = close")]
    public float Distance;

    public float Distance_Multiplier = 1;
    public float Distance_Additor = 0;

    public UnityFloatEvent OnMeasure;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void FixedUpdate()
    {
        // Starting from MaxDistance caps the result, so Distance never drops below 0 and is 0 when
        // no target is set.
        float dis = MaxDistance;
        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i])
            {
                float dist = (transform.position - targets[i].transform.position).magnitude; //Abstand zwischen this.transform und Ziel

                dis = Mathf.Min(dis, dist);
            }
        }

        // MaxDistance 100 and a nearest distance of 25 give 0.75; with multiplier 2 and additor 1
        // the event receives 2.5.
        Distance = 1 - (dis / MaxDistance);

        OnMeasure.Invoke(Distance * Distance_Multiplier + Distance_Additor);
    }
}
