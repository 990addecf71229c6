/*
 * Generates a row of crystal prefabs along the world x axis from this element's position. It
 * advances by random steps until it passes a random distance within RangeMin..RangeMax or reaches
 * 10000 iterations. Each spawned prefab is recorded for cleanup, and each CrystalGenerator inside
 * it is randomized, given one fixed-update wait, then grown a random number of times. The
 * coroutine yields a fixed update every 1000 iterations and once more at the end.
 */
using Sollevik.CrystalGenerator;
using Sollevik.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class HODLLevelElement_CrystalGenerator : HODLLevelElement
{
    public List<CrystalGenerator> Prefabs;
    public PlacementManifest PlacementInfo;
    public Vector2Int CrystalGrowthMinMax;

    public override IProceduralLevelElement.LevelElementClassifier Classifier { get { return IProceduralLevelElement.LevelElementClassifier.Terrain; } }

    protected override IEnumerator GenerateContent(ProceduralLevelGenerator proceduralLevelGenerator)
    {

        Vector3 pos = transform.position;
        Quaternion rot = Quaternion.identity;
        Vector3 scale = Vector3.one;

        float distanceMin = RangeMin;
        float distanceMax = RangeMax;
        // Density divides the range into a step size: RangeMin 10 with DensityMin 5 and RangeMax
        // 50 with DensityMax 10 give steps between 2 and 5.
        distanceMin /= DensityMin;
        distanceMax /= DensityMax;
        float distance = 0;
        int iteration = 0;
        while (iteration < 10000)
        {
            distance += proceduralLevelGenerator.GetRandomNumber(distanceMin, distanceMax);

            pos = transform.position + Vector3.right * distance + Vector3.up * proceduralLevelGenerator.GetRandomNumber( VerticalMin, VerticalMax);
            // Offset, rotation and scale draw from UnityEngine.Random, while distance, height and
            // prefab choice come from the generator's GetRandomNumber.
            pos += PlacementInfo._GetOffset(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
            rot = Quaternion.Euler(PlacementInfo._GetRotation(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value));
            scale = PlacementInfo._GetScale(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);

            var prefab = Prefabs[proceduralLevelGenerator.GetRandomNumber(0, Prefabs.Count)];
            if (prefab)
            {
                var go = CreateProceduralEntity(prefab.gameObject, transform, pos, rot, scale);
                CreatedObjects.Add(go);

                var crystals = go.GetComponentsInChildren<CrystalGenerator>();
                for (int i = 0; i < crystals.Length; i++)
                {
                    CrystalGenerator crystal = crystals[i];
                    ProceduralDataRandomizer randomizer = crystal.GetComponent<ProceduralDataRandomizer>();
                    if (randomizer)
                    {
                        randomizer._RandomizeData();
                    }

                    yield return new WaitForFixedUpdate();

                    // The integer Random.Range excludes its upper bound, so (2, 5) grows each
                    // crystal 2, 3 or 4 times.
                    var growth = UnityEngine.Random.Range(CrystalGrowthMinMax.x, CrystalGrowthMinMax.y);
                    for (int c = 0; c < growth; c++)
                    {
                        crystal.CrystalGrowth();
                    }
                }
            }
            if (iteration % 1000 == 0)
            {
                yield return new WaitForFixedUpdate();
            }
            // The stopping distance is drawn anew each iteration, so the row length varies within
            // RangeMin..RangeMax.
            if (distance > proceduralLevelGenerator.GetRandomNumber(RangeMin, RangeMax)) break;
            iteration++;
        }
        yield return new WaitForFixedUpdate();
    }
}
