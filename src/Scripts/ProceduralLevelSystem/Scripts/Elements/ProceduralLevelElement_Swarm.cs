/*
 * Places swarm spawners at random points inside the element's range and loads each one's spawn
 * modules with SwarmObjects. With AvoidWalls set, GenerateContent probes up and down from each
 * point; when both probes hit, it moves the point between the two surfaces before adding a random
 * height. PlacementInfo then adds offset, rotation and scale. FitnessFunction runs the fitness
 * components under this object in order, and any of them may adjust the pose or reject it.
 * Accepted spawners are cloned under this transform, configured, recorded in CreatedObjects and
 * switched on.
 */
using Sollevik.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PritaRel.Basics
{
    /// <summary>
    /// Spawns swarm spawners, optionally centered between the walls above and below them
    /// </summary>
    public class ProceduralLevelElement_Swarm : HODLLevelElement
    {
        public List<SwarmSpawner> SwarmSpawnerPrefabs;
        /// <summary>
        /// These objects are handed to every spawn module of each clone, replacing whatever list
        /// the prefab had.
        /// </summary>
        public List<GameobjectData> SwarmObjects = new();
        public PlacementManifest PlacementInfo;
        public bool AvoidWalls;
        public LayerMask AvoidanceRaycastMask;
        public float AvoidanceRadius;
        ProceduralLevelElement_FitnessFunction[] fitness;

        public override IProceduralLevelElement.LevelElementClassifier Classifier => IProceduralLevelElement.LevelElementClassifier.Swarm;

        protected override IEnumerator GenerateContent(ProceduralLevelGenerator proceduralLevelGenerator)
        {
            var position = transform.position;
            var rotation = Quaternion.identity;
            var scale = Vector3.one;


            // Spawner templates that sit in a scene are hidden while playing. Their clones start
            // inactive until they are configured.
            if (Application.isPlaying)
            {
                for (int i = 0; i < SwarmSpawnerPrefabs.Count; i++)
                {
                    if (SwarmSpawnerPrefabs[i] != null)
                    {
                        if (SwarmSpawnerPrefabs[i].gameObject.scene.IsValid())
                        {
                            SwarmSpawnerPrefabs[i].gameObject.SetActive(false);
                        }
                    }
                }
            }

            // This is the number of attempts; candidates rejected by fitness spawn nothing.
            var amount = (int)Random.Range(DensityMin, DensityMax);
            fitness = GetComponentsInChildren<ProceduralLevelElement_FitnessFunction>();
            for (int i = 0; i < amount; i++)
            {
                position = transform.position + new Vector3(Random.Range(RangeMin, RangeMax), Random.Range(VerticalMin, VerticalMax), 0);


                //Wall avoidance
                if (AvoidWalls)
                {
                    if (Physics.Raycast(new Ray(position, Vector3.up), out var hit, AvoidanceRadius, AvoidanceRaycastMask))
                    {
                        Debug.DrawLine(hit.point, position, Color.white, 3);

                        var upperend = hit.point;
                        upperend.z = 0;
                        // Both probes must hit within AvoidanceRadius. With only one hit, the
                        // point stays where it was.
                        if (Physics.Raycast(new Ray(position, Vector3.down), out var hit2, AvoidanceRadius, AvoidanceRaycastMask))
                        {
                            Debug.DrawLine(hit2.point, position, Color.white, 3);

                            var lowerend = hit2.point;
                            lowerend.z = 0;
                            // This is the midpoint of the gap, with z set to 0. A ceiling at y 10
                            // and a floor at y 2 give y 6, and then a random vertical offset is
                            // added.
                            position = upperend - ((upperend - lowerend) / 2);
                            position += new Vector3(0, Random.Range(VerticalMin, VerticalMax), 0);
                        }
                    }
                }

                position += PlacementInfo._GetOffset(Random.value, Random.value, Random.value);
                rotation = Quaternion.Euler(PlacementInfo._GetRotation(Random.value, Random.value, Random.value));
                scale = PlacementInfo._GetScale(Random.value, Random.value, Random.value) * Random.Range(PlacementInfo.ScaleFactor_min, PlacementInfo.ScaleFactor_max);


                if (FitnessFunction(ref position, ref rotation, ref scale))
                {
                    var prefab = SwarmSpawnerPrefabs[proceduralLevelGenerator.GetRandomNumber(0, SwarmSpawnerPrefabs.Count)];

                    if (prefab)
                    {
                        var clone = CreateProceduralEntity(prefab.gameObject, transform, position, rotation, scale);
                        var spawnModules = clone.GetComponent<SwarmSpawner>().GetComponentsInChildren<SpawnModule>(true); // the clone of a deactivated spawner is still inactive

                        foreach (var module in spawnModules)
                        {
                            // The modules are configured before SetActive(true) below, so they
                            // already hold SwarmObjects when the clone becomes active.
                            module.ObjectsToSpawn.Clear();
                            module.ObjectsToSpawn.AddRange(SwarmObjects);
                        }

                        CreatedObjects.Add(clone);
                        clone.SetActive(true);
                    }
                }
            }
            yield return new WaitForFixedUpdate();
        }

        /// <summary>
        /// Every fitness component must pass. They run in order and share the ref pose, so each
        /// sees earlier changes, and the first rejection stops the loop. With no components, every
        /// candidate passes. The array is filled by GenerateContent.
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
    }
}
