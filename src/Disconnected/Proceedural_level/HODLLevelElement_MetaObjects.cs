/*
 * Places a random number of metaball objects as terrain, then lets the metaball generator build
 * from them. Each copy comes from a random Prefabs entry under MetaObjects_Root and is linked to
 * the generator above it. It is kept inactive while its ProceduralDataRandomizer runs, then
 * enabled. Positions come from PositioningAlgorithm when one is set, otherwise from random offsets
 * around this element, with PlacementInfo jitter added either way.
 */
using Sollevik.Utility;
using System.Collections;
using Unity.Mathematics;
using UnityEngine;
using static IProceduralLevelElement;

public class HODLLevelElement_MetaObjects : HODLLevelElement {

    public Sollevik.Metaball.MetaballGenerator Generator;

    public Transform MetaObjects_Root;
    public System.Collections.Generic.List<Sollevik.Metaball.MetaBall_GameObject> Prefabs;
    public PlacementManifest PlacementInfo;


    public override LevelElementClassifier Classifier => LevelElementClassifier.Terrain;

    protected override IEnumerator GenerateContent(ProceduralLevelGenerator proceduralLevelGenerator) {

        Vector3 position = transform.position;
        Quaternion rotation = Quaternion.identity;
        Vector3 scale = Vector3.one;
        

        // While playing, the non-null Prefabs entries are deactivated before any copies are made.
        if (Application.isPlaying) {
            for (int i = 0; i < Prefabs.Count; i++) {
                if (Prefabs[i])
                    Prefabs[i].gameObject.SetActive(false);
            }
        }

     
       
            // The float draw is truncated. For example, DensityMin 2 and DensityMax 5 may draw 3.7
            // and place 3 objects.
            int objectCount = (int) UnityEngine.Random.Range(DensityMin, DensityMax);
            for (int i = 0; i < objectCount; i++) {
                if (PositioningAlgorithm) {
                    position = PositioningAlgorithm.CalculatePosition(this, i, objectCount); //Get Position
                    // An x of negative infinity skips this index without placing anything, so
                    // fewer than objectCount objects may appear.
                    if (float.IsNegativeInfinity(position.x)) continue;
                    position += PlacementInfo._GetOffset(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);//Apply Offset

                    rotation = PositioningAlgorithm.CalculateRotation(this, i, objectCount);
                    // The algorithm's rotation is combined with the manifest's random Euler
                    // rotation, and its scale is then multiplied per axis by the manifest scale.
                    rotation *= Quaternion.Euler(PlacementInfo._GetRotation(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value));

                    scale = PositioningAlgorithm.CalculateScale(this, i, objectCount);
                    scale.Scale(PlacementInfo._GetScale(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value));
                } else {
                    // Without an algorithm, x is offset by RangeMin..RangeMax and y by
                    // VerticalMin..VerticalMax from this element, and z stays at this element's z.
                    position = transform.position + new Vector3(UnityEngine.Random.Range(RangeMin, RangeMax), UnityEngine.Random.Range(VerticalMin, VerticalMax), 0);

                    position += PlacementInfo._GetOffset(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);

                    rotation = Quaternion.Euler(PlacementInfo._GetRotation(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value));

                    scale = PlacementInfo._GetScale(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
                }

                // A null prefab entry can be drawn like any other, but it places nothing.
                var PrefabObject = Prefabs[proceduralLevelGenerator.GetRandomNumber(0, Prefabs.Count)];
                if (PrefabObject) {
                    var obj = CreateProceduralEntity(PrefabObject.gameObject, MetaObjects_Root, position, rotation, scale);
                    CreatedObjects.Add(obj);


                    var metaobject = obj.GetComponent<Sollevik.Metaball.MetaBall_GameObject>();
                    metaobject.generator = obj.GetComponentInParent<Sollevik.Metaball.MetaballGenerator>();
                    // The object is deactivated so the randomizer changes its data before
                    // SetEnabled turns it on.
                    metaobject.gameObject.SetActive(false);
                    var Randomizer = metaobject.GetComponent<ProceduralDataRandomizer>();
                    if (Randomizer) {
                        Randomizer._RandomizeData();
                    }
                    metaobject.SetEnabled();

                }
            }

       

        // Generation runs one fixed update later, and only if the generator is not yet
        // initialized.
        yield return new WaitForFixedUpdate();
        if (!Generator.Initialized)
            Generator._Generate();
    }


    /// <summary>
    /// The generator is cleared before the base cleanup runs.
    /// </summary>
    protected override void cleanContent() {
        Generator.CleanUp();
        base.cleanContent();
    }


}
