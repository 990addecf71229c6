/*
 * Places prefab copies along a line to the right of the element, starting at RangeMin and stepping
 * by a random increment after each attempt, with a random height between VerticalMin and
 * VerticalMax. Placement, fitness filtering and spawning follow the same steps as
 * ProceduralLevelElement_Objects, but without wall avoidance. The loop ends after the density
 * count or once the next position passes RangeMax.
 */
using Sollevik.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProceduralLevelElement_Objects_Linear : HODLLevelElement
{
    public float Increment_Min;
    public float Increment_Max;
    public List<GameObject> Prefabs;
    public PlacementManifest PlacementInfo;

    public override IProceduralLevelElement.LevelElementClassifier Classifier { get { return IProceduralLevelElement.LevelElementClassifier.Spawn; } }
    ProceduralLevelElement_FitnessFunction[] fitness;

    protected override IEnumerator GenerateContent(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        Vector3 pos = transform.position;
        Quaternion rot = Quaternion.identity;
        Vector3 scale = Vector3.one;

        if (Application.isPlaying)
        {
            for (int n = 0; n < Prefabs.Count; n++)
            {
                if (Prefabs[n] != null)
                {
                    if (Prefabs[n].scene.IsValid())
                    {
                        // Hides scene templates so their clones start inactive until placement
                        // activates them.
                        Prefabs[n].gameObject.SetActive(false);
                    }
                }
            }
        }

        var density = (int)Random.Range(DensityMin, DensityMax);

        fitness = GetComponentsInChildren<ProceduralLevelElement_FitnessFunction>();

        // Distance walked along the line from RangeMin.
        float CurrentPosition = 0;

        for (int i = 0; i < density; i++)
        {
            // X comes from the walked distance rather than a random draw; only the height is
            // random here.
            pos = transform.position + new Vector3(RangeMin + CurrentPosition, Random.Range(VerticalMin, VerticalMax), 0);

            pos += PlacementInfo._GetOffset(Random.value, Random.value, Random.value);
            rot = Quaternion.Euler(PlacementInfo._GetRotation(Random.value, Random.value, Random.value));
            scale = PlacementInfo._GetScale(Random.value, Random.value, Random.value) * Random.Range(PlacementInfo.ScaleFactor_min, PlacementInfo.ScaleFactor_max);

            if (FitnessFunction(ref pos, ref rot, ref scale))
            {
                var prefabindex = proceduralLevelGenerator.GetRandomNumber(0, Prefabs.Count);
                var prefab = Prefabs[prefabindex];
                if (prefab)
                {
                    var entity = CreateProceduralEntity(prefab.gameObject, transform, pos, rot, scale);
                    CreatedObjects.Add(entity);
                    entity.SetActive(true);
                }
            }

            // The step is taken even after a rejected attempt, leaving a gap. With RangeMin 0,
            // RangeMax 5 and increments of 2, attempts land at 0, 2 and 4, and then 6 exceeds 5
            // and ends the loop, giving three attempts even if density is 10.
            CurrentPosition += Random.Range(Increment_Min, Increment_Max);
            if (RangeMin + CurrentPosition > RangeMax)
            {
                break;
            }

        }

        yield return new WaitForFixedUpdate();
    }


    /// <summary>
    /// Same all-must-pass rule as the scattered version, including adjustments that persist after a
    /// rejection, and it relies on fitness being cached by GenerateContent.
    /// </summary>
    public bool FitnessFunction(ref Vector3 position, ref Quaternion rotation, ref Vector3 scale)
    {
        for (int i = 0; i < fitness.Length; i++)
        {
            if (!fitness[i].FitnessFunction(ref position, ref rotation, ref scale))
            {
                return false;
            }
        }

        return true;
    }

    public override List<GameObject> GetPrefabs()
    {

        return Prefabs;
    }
}
