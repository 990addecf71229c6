/*
 * Places prefabs on raycast-hit surfaces like the scatter variant, but walks the ray origins along
 * x in random steps instead of choosing them freely. Each pass starts its ray at RangeMin plus the
 * distance covered so far, at a random height and at a random depth between Depth_Min and
 * Depth_Max. It then builds the pose from the hit point, its normal and PlacementInfo. Candidates
 * go through FitnessFunction, which runs the fitness components under this object in order and may
 * adjust or reject the pose; accepted ones are cloned under this transform into CreatedObjects.
 * The walk ends after the density count of passes or once it goes past RangeMax, whichever comes
 * first.
 */
using Sollevik.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PritaRel.Basics
{
    /// <summary>
    /// This group of objects will always be aligned to the surface of objects hit by raycasts. The surface determines the spawn height
    /// </summary>
    public class ProceduralLevelElement_SurfaceObjects_Linear : HODLLevelElement
    {
        public override IProceduralLevelElement.LevelElementClassifier Classifier => IProceduralLevelElement.LevelElementClassifier.Spawn;
        /// <summary>
        /// These bound the random x step added after each pass, hit or miss, and so set the spacing
        /// of the walk.
        /// </summary>
        public float Increment_Min;
        public float Increment_Max;
        /// <summary>
        /// These bound the random z offset of each ray origin. The placed clone keeps the hit's own
        /// z, unlike the scatter variant, which resets it.
        /// </summary>
        public float Depth_Min;
        public float Depth_Max;
        public List<GameObject> Prefabs;
        public float RaycastDistance = 200;
        public Vector3 RaycastDirectionMin;
        public Vector3 RaycastDirectionMax;
        public Vector3 SurfaceNormalMultiplier = Vector3.one;
        public bool SurfaceOrientation; //Should the RaycastDirections effect the rotation of the spawned objects to adapt to the surface
        public float SurfaceOffsetMin;
        public float SurfaceOffsetMax;
        public bool SurfaceScaleDependent; //Should the spacing of the entity be multiplied with the scaling of it?
        public LayerMask RaycastMask;
        public PlacementManifest PlacementInfo;
        ProceduralLevelElement_FitnessFunction[] fitness;

        protected override IEnumerator GenerateContent(ProceduralLevelGenerator proceduralLevelGenerator)
        {
            var position = transform.position;
            var rotation = Quaternion.identity;
            var scale = Vector3.one;


            // Templates that sit in a scene are hidden while playing. Their clones start inactive
            // and are switched on after creation.
            if (Application.isPlaying)
            {
                for (int i = 0; i < Prefabs.Count; i++)
                {
                    if (Prefabs[i] != null)
                    {
                        if (Prefabs[i].scene.IsValid())
                        {
                            Prefabs[i].gameObject.SetActive(false);
                        }
                    }
                }
            }

            var amount = (int)Random.Range(DensityMin, DensityMax);
            fitness = GetComponentsInChildren<ProceduralLevelElement_FitnessFunction>();
            // This is the distance walked from RangeMin along x. Example: with RangeMin 0,
            // RangeMax 10 and steps of 3, origins fall at x 0, 3, 6 and 9, then 12 > 10 ends the
            // loop.
            var CurveLength = 0f;

            for (int i = 0; i < amount; i++)
            {
                position = transform.position + new Vector3(RangeMin + CurveLength, Random.Range(VerticalMin, VerticalMax), Random.Range(Depth_Min, Depth_Max));
                var RayDir = new Vector3();
                RayDir.x = Random.Range(RaycastDirectionMin.x, RaycastDirectionMax.x);
                RayDir.y = Random.Range(RaycastDirectionMin.y, RaycastDirectionMax.y);
                RayDir.z = Random.Range(RaycastDirectionMin.z, RaycastDirectionMax.z);
                if (Physics.Raycast(new Ray(position, RayDir), out var rayHit, RaycastDistance, RaycastMask))
                {
                    var surface = rayHit.normal;
                    // Scaling the normal component by component lets chosen axes be damped or
                    // removed before it drives the offset and the orientation.
                    surface.Scale(SurfaceNormalMultiplier);

                    scale = PlacementInfo._GetScale(Random.value, Random.value, Random.value) * Random.Range(PlacementInfo.ScaleFactor_min, PlacementInfo.ScaleFactor_max);
                    Vector3 offset = surface * Random.Range(SurfaceOffsetMin, SurfaceOffsetMax);
                    if (SurfaceScaleDependent)
                    {
                        // This ties the gap to the clone's height: an offset of 0.5 with a scale.y
                        // of 2 becomes 1.
                        offset *= scale.y;
                    }
                    position = rayHit.point + offset + PlacementInfo._GetOffset(Random.value, Random.value, Random.value);

                    rotation = Quaternion.Euler(PlacementInfo._GetRotation(Random.value, Random.value, Random.value));

                    if (SurfaceOrientation)
                    {
                        // This is a roll about Z that turns the up axis toward the scaled normal,
                        // applied in the frame of the PlacementInfo rotation.
                        var hitRot = Quaternion.LookRotation(Vector3.forward, surface).eulerAngles;
                        rotation *= Quaternion.Euler(hitRot);
                    }

                    if (FitnessFunction(ref position, ref rotation, ref scale))
                    {
                        var prefab = Prefabs[proceduralLevelGenerator.GetRandomNumber(0, Prefabs.Count)];
                        if (prefab)
                        {
                            GameObject g = CreateProceduralEntity(prefab.gameObject, transform, position, rotation, scale);
                            CreatedObjects.Add(g);

                            g.SetActive(true);
                        }
                    }
                }
                // The step is taken even when the ray missed, so misses leave gaps instead of
                // shifting later placements.
                CurveLength += Random.Range(Increment_Min, Increment_Max);
                if (RangeMin + CurveLength > RangeMax)
                {
                    break;
                }
            }
            yield return new WaitForFixedUpdate();
        }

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
}
