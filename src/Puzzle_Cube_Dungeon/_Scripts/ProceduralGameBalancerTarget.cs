/*
 * Marks an object for balancing: on Start, if the object has GameobjectData, the component
 * enqueues itself in the static queue to await rebalancing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProceduralGameBalancerTarget : MonoBehaviour
{
    public static Queue<ProceduralGameBalancerTarget> RequiresBalancingQueue = new Queue<ProceduralGameBalancerTarget>();
    public float HealthMultiplier = 1;

    [System.NonSerialized]
    public GameobjectData data;

    void Start()
    {
        data = GetComponent<GameobjectData>();
        if (data)
        {
            RequiresBalancingQueue.Enqueue(this);
        }
    }
}
