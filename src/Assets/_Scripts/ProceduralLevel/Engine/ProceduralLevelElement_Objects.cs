/*
 * Scatters prefab copies in a rectangle to the right of the element, making a random number of
 * attempts between DensityMin and DensityMax. A candidate point can be pushed away from nearby
 * walls found by four raycasts, optionally clearing terrain there, and then gets an offset,
 * rotation and scale from PlacementInfo. Every fitness component on this object or its children
 * must accept the candidate, possibly adjusting it, before a randomly chosen prefab is spawned and
 * added to CreatedObjects.
 */
using Sollevik.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProceduralLevelElement_Objects : HODLLevelElement
{
    /// <summary>
    /// Entries may be scene objects used as templates; in play mode those are deactivated before
    /// spawning.
    /// </summary>
    public List<GameObject> Prefabs;
    public PlacementManifest PlacementInfo;
    public bool AvoidWalls;
    /// <summary>
    /// Requires a TerrainKiller in the scene whenever a wall hit occurs.
    /// </summary>
    public bool AvoidUsingTerrainKiller;
    public LayerMask AvoidanceRaycastMask;
    public float AvoidanceRadius;






    public override IProceduralLevelElement.LevelElementClassifier Classifier { get { return IProceduralLevelElement.LevelElementClassifier.Spawn; } }
    /// <summary>
    /// Refreshed at each GenerateContent, which FitnessFunction relies on.
    /// </summary>
    ProceduralLevelElement_FitnessFunction[] fitness;

    /// <summary>
    /// Draws the spawn band at the base, at VerticalMin and at VerticalMax: yellow from the pivot
    /// to RangeMin, red from RangeMin to RangeMax where points are drawn.
    /// </summary>
    private void OnDrawGizmosSelected()
    {

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(
            transform.position,
            transform.position + transform.right * RangeMin);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(
            transform.position + transform.right * RangeMin,
            transform.position + transform.right * RangeMax);


        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(
            transform.position + transform.up * VerticalMin,
            transform.position + transform.right * RangeMin + transform.up * VerticalMin);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(
            transform.position + transform.right * RangeMin + transform.up * VerticalMin,
            transform.position + transform.right * RangeMax + transform.up * VerticalMin);

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(
            transform.position + transform.up * VerticalMax,
            transform.position + transform.right * RangeMin + transform.up * VerticalMax);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(
            transform.position + transform.right * RangeMin + transform.up * VerticalMax,
            transform.position + transform.right * RangeMax + transform.up * VerticalMax);

        if (AvoidWalls)
        {
            Gizmos.DrawWireSphere(transform.position, AvoidanceRadius);
        }
    }

    protected override IEnumerator GenerateContent(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        Vector3 pos = transform.position;
        Quaternion rot = Quaternion.identity;
        Vector3 scale = Vector3.one;

        if (Prefabs.Count == 0)
        {
            // With no prefabs the coroutine ends at once, without the usual fixed-update wait.
            yield break;
        }

        if (Application.isPlaying)
        {
            for (int n = 0; n < Prefabs.Count; n++)
            {
                if (Prefabs[n] != null)
                {
                    if (Prefabs[n].scene.IsValid())
                    {
                        // Hides the template and makes its clones start inactive until they are
                        // activated after placement.
                        Prefabs[n].gameObject.SetActive(false);
                    }
                }
            }
        }
        var density = (int)Random.Range(DensityMin, DensityMax);

        fitness = GetComponentsInChildren<ProceduralLevelElement_FitnessFunction>();

        // Each attempt that fails fitness or picks a null prefab spawns nothing, so the density is
        // an upper bound on spawned objects.
        for (int i = 0; i < density; i++)
        {
            // The random offset uses world X and Y, not the element's rotated axes, and Z stays at
            // the element's own depth.
            pos = transform.position + new Vector3(Random.Range(RangeMin, RangeMax), Random.Range(VerticalMin, VerticalMax), 0);
            if (AvoidWalls)
            {
                // Four axis-aligned rays of length AvoidanceRadius are cast, and only the nearest
                // hit is used.
                Vector3[] dirs = { Vector3.up, Vector3.down, Vector3.left, Vector3.right };
                bool ishit = false;
                RaycastHit hit = new RaycastHit();
                float maxdistance = float.MaxValue;

                foreach (var dir in dirs)
                {
                    RaycastHit hitinfo;
                    if (Physics.Raycast(pos, dir, out hitinfo, AvoidanceRadius, AvoidanceRaycastMask))
                    {
                        float distance = hitinfo.distance;
                        if (distance < maxdistance)
                        {
                            maxdistance = distance;
                            hit = hitinfo;
                            ishit = true;
                        }
                    }
                }
                if (ishit)
                {
                    Debug.DrawLine(hit.point, pos, Color.white, 3);
                    var collpos = hit.point;
                    collpos.z = 0;
                    // Moves the point so it lies AvoidanceRadius from the hit along the
                    // hit-to-point direction: with radius 2, a hit at (0,0,0) and a point at
                    // (0.5,0,0), the point becomes (2,0,0).
                    var diff = (pos - collpos).normalized * AvoidanceRadius;
                    pos = collpos + diff;

                    if (AvoidUsingTerrainKiller)
                    {
                        // Power 255 is clamped to full opacity by TerrainKiller, clearing a sphere
                        // of the avoidance radius around the moved point.
                        TerrainKiller.Instance.ApplyDestruction(AvoidanceRadius, 255, pos);
                    }
                }
            }

            pos += PlacementInfo._GetOffset(Random.value, Random.value, Random.value);
            rot = Quaternion.Euler(PlacementInfo._GetRotation(Random.value, Random.value, Random.value));
            // Per-axis scale from PlacementInfo, multiplied by one uniform factor drawn between
            // ScaleFactor_min and ScaleFactor_max.
            scale = PlacementInfo._GetScale(Random.value, Random.value, Random.value) * Random.Range(PlacementInfo.ScaleFactor_min, PlacementInfo.ScaleFactor_max);

            if (FitnessFunction(ref pos, ref rot, ref scale))
            {
                var prefabindex = proceduralLevelGenerator.GetRandomNumber(0, Prefabs.Count);
                var prefab = Prefabs[prefabindex];
                if (prefab)
                {
                    var entity = CreateProceduralEntity(prefab.gameObject, transform, pos, rot, scale);
                    CreatedObjects.Add(entity);
                    // Activated explicitly because clones of deactivated scene templates start
                    // inactive.
                    entity.SetActive(true);
                }
            }
        }

        yield return new WaitForFixedUpdate();
    }


    /// <summary>
    /// Runs the filters in component order and stops at the first rejection. Adjustments made by
    /// earlier filters are seen by later ones and remain in the ref values even when a later filter
    /// rejects. With no filters, every candidate passes.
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
