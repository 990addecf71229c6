/*
 * On each timer tick, shows exactly one child of the linked ObjectSpawner and hides the rest,
 * cycling in child order. With 3 children the shown index goes 0, 1, 2, 0.
 */
using UnityEngine;

public class Timer_Spawner : Timer
{
    public ObjectSpawner spawner;

    int activeObject;

    public override void TimedEvent()
    {
        int max = spawner.transform.childCount;

        if (activeObject >= max)
            activeObject = 0;

        for (int i = 0; i < max; i++)
        {
            if (i == activeObject)
                spawner._SpawnObject(i);
            else
                spawner._DeSpawnObject(i);
        }

        activeObject++;
    }
}
