/*
 * Carves a row of voxel modifiers that steps rightward from this element, using the same spacing
 * and stop rule as the metaball wall. Each copy is parented to this element. Every
 * VoxelModifier_V2 in its hierarchy is randomized, then applied at its own world position. No
 * separate generator step follows.
 */
using Sollevik.Utility;
using System.Collections;
using UnityEngine;
using static IProceduralLevelElement;

public class HODLLevelElement_VoxelWall : HODLLevelElement {

    public System.Collections.Generic.List<Sollevik.VoxelGen.Modify.VoxelModifier_V2> Prefabs;
    public PlacementManifest PlacementInfo;


    public override LevelElementClassifier Classifier => LevelElementClassifier.Terrain;

    protected override IEnumerator GenerateContent(ProceduralLevelGenerator proceduralLevelGenerator) {

        Vector3 position = transform.position;
        Quaternion rotation = Quaternion.identity;
        Vector3 scale = Vector3.one;


        // The step lies between RangeMin / DensityMin and RangeMax / DensityMax. For example, 30 /
        // 10 = 3 and 60 / 15 = 4.
        float distanceMin = RangeMin / DensityMin;
        float distanceMax = RangeMax / DensityMax;
        float distance = 0;

        for (int h = 0; h < 10000; h++) {
            distance += proceduralLevelGenerator.GetRandomNumber(distanceMin, distanceMax);
            position = transform.position + Vector3.right * distance + Vector3.up * proceduralLevelGenerator.GetRandomNumber(VerticalMin, VerticalMax);

            position += PlacementInfo._GetOffset( Random.value, Random.value, Random.value);

            rotation = Quaternion.Euler(PlacementInfo._GetRotation(Random.value, Random.value, Random.value));

            scale = PlacementInfo._GetScale(Random.value, Random.value, Random.value);


            var VoxelModifier = Prefabs[proceduralLevelGenerator.GetRandomNumber(0, Prefabs.Count)];
            if (VoxelModifier) {

                GameObject obj = CreateProceduralEntity(VoxelModifier.gameObject, transform, position, rotation, scale);
                CreatedObjects.Add(obj);

                // Nested modifiers are handled as well, and each one's data is randomized before
                // it is applied.
                foreach(Sollevik.VoxelGen.Modify.VoxelModifier_V2 modifier in obj.GetComponentsInChildren<Sollevik.VoxelGen.Modify.VoxelModifier_V2>()) {
                    ProceduralDataRandomizer Randomizer = modifier.GetComponent<ProceduralDataRandomizer>();
                    if (Randomizer) {
                        Randomizer._RandomizeData();
                    }

                    modifier.ApplyVoxelModifier(modifier.transform.position);
                }
            }


            if (h % 1000 == 0) {
                yield return new WaitForFixedUpdate();
            }
            // The row stops once distance passes a freshly drawn length between RangeMin and
            // RangeMax, or after 10000 steps.
            if (distance > proceduralLevelGenerator.GetRandomNumber(RangeMin, RangeMax))
                break;

        }

        yield return new WaitForFixedUpdate();
    }

}
