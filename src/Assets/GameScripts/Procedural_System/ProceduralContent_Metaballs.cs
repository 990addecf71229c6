/*
 * Content generated by MetaballGenerator components. Generate runs each generator in turn until
 * idle, and tags its MetaObjectsRoot with ProceduralContentIgnore. CreateProceduralData bakes each
 * generator's chunk meshes into one mesh, stored with that generator's local transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sollevik.Core.SollevikAttributes;
using Sollevik.VoxelGen;
using Sollevik.VoxelGen.Generators;
using Sollevik.VoxelGen.Visualisation;
using Sollevik.Metaball;
using UnityEngine.Events;

public class ProceduralContent_Metaballs : ProceduralContent
{

    protected override IEnumerator Generate()
    {
        // Unity's null check is true for a destroyed component, so content destroyed before the
        // coroutine resumed stops here.
        if (this == null)
            yield break;
        if (this.gameObject == null)
            yield break;

       
                
        //Get objects
        MetaballGenerator[] generators = this.GetComponentsInChildren<MetaballGenerator>();

        for (int n = 0; n < generators.Length; n++)
        {            
            generators[n]._Generate();
            generators[n].MetaObjectsRoot.gameObject.AddComponent<ProceduralContentIgnore>();

            while (!generators[n].IsIdle)
            {
                // In play mode each pass waits a physics step; in edit mode nothing yields, so
                // Update is called repeatedly until the generator is idle.
                if (Application.isPlaying)
                    yield return new WaitForFixedUpdate();

                generators[n].Update();
            }
            yield return new WaitForFixedUpdate();
        }      
    }

    public override IEnumerator CleanUp()
    {
        MetaballGenerator[] generators = this.GetComponentsInChildren<MetaballGenerator>();
        for (int n = 0; n < generators.Length; n++)
        {
            generators[n].CleanUp();
        }

        yield return null;
    }
    public override void CreateProceduralData(ProceduralMeshInformation meshinfo)
    {
        // No flags on meshinfo are set here; generateContent sets HasContent and IsGenerating
        // afterwards.
        MetaballGenerator[] generators = this.GetComponentsInChildren<MetaballGenerator>();
        for (int n = 0; n < generators.Length; n++)
        {
            // Searched including inactive objects; a generator without a chunk root adds nothing.
            MetaGenerator_ChunkRoot root = generators[n].GetComponentInChildren<MetaGenerator_ChunkRoot>(true);
            if (root)
            {
                //Get the individual meshes
                List<MeshFilter> filters = GetMeshFilters(root.transform);

                if (filters.Count > 0)
                {
                    Mesh combinedmesh = combineMeshes(filters);

                    //Add to information
                    meshinfo.Materials.Add(filters[0].GetComponent<MeshRenderer>().sharedMaterial);
                    meshinfo.Meshes.Add(combinedmesh);
                    // This local transform becomes the produced mesh object's local transform.
                    meshinfo.LocalPosition.Add(generators[n].transform.localPosition);
                    meshinfo.LocalRotation.Add(generators[n].transform.localRotation);
                    meshinfo.LocalScale.Add(generators[n].transform.localScale);

                }
            }
        }
    }
}
