/*
 * Lays metaball objects in a row that steps rightward from this element until a random length is
 * passed, then builds them with the metaball generator. Step length, height and prefab choice use
 * the level generator's numbers, while PlacementInfo jitter uses UnityEngine.Random. Each copy is
 * linked to the generator above it, randomized while inactive, then enabled.
 */
using Sollevik.Utility;
using System.Collections;
using UnityEngine;
using static IProceduralLevelElement;

public class HODLLevelElement_MetaWall : HODLLevelElement {

    public Sollevik.Metaball.MetaballGenerator Generator;

    public Transform MetaObjects_Root;
    public System.Collections.Generic.List<Sollevik.Metaball.MetaBall_GameObject> Prefabs;
    public PlacementManifest PlacementInfo;


    public override LevelElementClassifier Classifier => LevelElementClassifier.Terrain;

    protected override IEnumerator GenerateContent(ProceduralLevelGenerator proceduralLevelGenerator) {

         Vector3 position = transform.position;
        Quaternion rotation = Quaternion.identity;
        Vector3 scale = Vector3.one;


        // Spacing is range divided by density. For example, RangeMin 20 with DensityMin 5 gives a
        // minimum step of 4 units.
        float distanceMin = RangeMin / DensityMin;
        float distanceMax = RangeMax / DensityMax;
        float distance = 0;

        //Clear old objects
        if (Application.isPlaying) {
            for (int i = 0; i < Prefabs.Count; i++) {
                if (Prefabs[i])
                    Prefabs[i].gameObject.SetActive(false);
            }
        }



        // The loop is capped at 10000 placements. It yields a fixed update at h = 0, 1000, 2000
        // and so on, so long rows spread their work over several fixed updates.
        for (int h = 0; h < 10000; h++) {
            distance += proceduralLevelGenerator.GetRandomNumber(distanceMin, distanceMax);
            position = transform.position + Vector3.right * distance + Vector3.up * proceduralLevelGenerator.GetRandomNumber(VerticalMin, VerticalMax);

            position += PlacementInfo._GetOffset( Random.value, Random.value, Random.value);

            rotation = Quaternion.Euler(PlacementInfo._GetRotation(Random.value, Random.value, Random.value));

            scale = PlacementInfo._GetScale(Random.value, Random.value, Random.value);


            var PrefabObject = Prefabs[proceduralLevelGenerator.GetRandomNumber(0, Prefabs.Count)];
            if (PrefabObject) {

                GameObject obj = CreateProceduralEntity(PrefabObject.gameObject, MetaObjects_Root, position, rotation, scale);
                CreatedObjects.Add(obj);

                var metaobject = obj.GetComponent<Sollevik.Metaball.MetaBall_GameObject>();
                metaobject.generator = obj.GetComponentInParent<Sollevik.Metaball.MetaballGenerator>();
                metaobject.gameObject.SetActive(false);
                ProceduralDataRandomizer Randomizer = metaobject.GetComponent<ProceduralDataRandomizer>();
                if (Randomizer) {
                    Randomizer._RandomizeData();
                }
                metaobject.SetEnabled();
            }


            if (h % 1000 == 0) {
                yield return new WaitForFixedUpdate();
            }
            // The stop length is drawn again between RangeMin and RangeMax on every step, so the
            // row length varies from run to run.
            if (distance > proceduralLevelGenerator.GetRandomNumber(RangeMin, RangeMax))
                break;

        }

        yield return new WaitForFixedUpdate();
        if (!Generator.Initialized)
            Generator._Generate();
    }

    protected override void cleanContent() {
        Generator.CleanUp();
        base.cleanContent();
    }

  
}
