/*
 * Base class for content whose generated geometry is stored once per Key in ProceduralDatabase and
 * shared by every object with that Key. Awake queues the object and LoadProceduralContent asks the
 * database for data. For new data, GenerationFunction wraps the overridable Generate, and
 * CreateProceduralData bakes the result. ApplyCustomisation then adjusts each produced copy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sollevik.Core.SollevikAttributes;
using Sollevik.VoxelGen;
using Sollevik.VoxelGen.Generators;
using Sollevik.VoxelGen.Visualisation;
using Sollevik.Metaball;
using System;
using System.Linq;
using UnityEngine.Events;

public class ProceduralContent : MonoBehaviour
{
    public string Key;

    public List<Material> MaterialOverride = new List<Material>();
    public List<GameObject> DisableDuringGeneration = new List<GameObject>();

    /// <summary>
    /// True for the whole of GenerationFunction; ProceduralDatabaseLoader waits on it before taking
    /// the next queued content.
    /// </summary>
    [System.NonSerialized]
    public bool isGenerating;

    [System.NonSerialized]
    public bool hasErrors;
        

    public List<ProceduralContentModifier> Modifiers; 

    [Button("Unload From Database")]
    public bool _unloadFromDatabase;
    

    /// <summary>
    /// Acts as an inspector action: ticking the flag destroys the shared data for Key on the next
    /// gizmo draw while selected, and the flag resets itself.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (_unloadFromDatabase)
        {
            _unloadFromDatabase = false;
            ProceduralDatabase._DestroyProceduralData(Key);

        }
    }

    private void Awake()
    {
        ProceduralDatabase.UnloadedContent.Push(this);
    }

    public void LoadProceduralContent(MonoBehaviour caller)
    {
        // Removes the stack's top entry, which is this object: the loader peeks at it before
        // calling, and other callers push it just before.
        ProceduralDatabase.UnloadedContent.Pop();
        ProceduralDatabase._GetProceduralData(this.Key,this,caller);
    }

    
    public IEnumerator GenerationFunction()
    {
        isGenerating = true;
        hasErrors = false;

        //Disable objects
        for (int n = 0; n < DisableDuringGeneration.Count; n++)
        {
            if (DisableDuringGeneration[n])
                DisableDuringGeneration[n].SetActive(false);
        }

        yield return Generate();

        //Re enable objects
        for (int n = 0; n < DisableDuringGeneration.Count; n++)
        {
            if (DisableDuringGeneration[n])
                DisableDuringGeneration[n].SetActive(true);
        }

        isGenerating = false;
    }

    protected virtual IEnumerator Generate()
    {
        yield return null;
    }
    public virtual IEnumerator CleanUp()
    {
        yield return null;
    }

    public virtual void CreateProceduralData(ProceduralMeshInformation meshinfo)
    {
        // Only active renderers are collected; renderers under a ProceduralContentIgnore, on the
        // same object included, are skipped.
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        Dictionary<Material, List<MeshFilter>> meshesbymaterial = new Dictionary<Material, List<MeshFilter>>();

        for (int n = 0; n < renderers.Length; n++)
        {
            //Check if it is generated as it might be part of another procedural content
            if (renderers[n].gameObject.GetComponentInParent<ProceduralContentIgnore>())
                continue;

            //Add mesh to the relevant material
            Material currmat = renderers[n].sharedMaterial;
            // One list per shared material: five renderers using two materials become two combined
            // meshes and two meshinfo entries.
            if (!meshesbymaterial.ContainsKey(currmat))
                meshesbymaterial[currmat] = new List<MeshFilter>();

            //store the relative mesh
            MeshFilter mf = renderers[n].GetComponent<MeshFilter>();
            if (mf && mf.sharedMesh)
            {
                meshesbymaterial[currmat].Add(mf);
            }
        }

        //Create mesh combine instances
        foreach (KeyValuePair<Material, List<MeshFilter>> kvp in meshesbymaterial)
        {
            Mesh combinedmesh = combineMeshes(kvp.Value);

            //Add to information
            meshinfo.Materials.Add(kvp.Key);
            meshinfo.Meshes.Add(combinedmesh);
            // Identity is stored because combineMeshes already placed every piece relative to this
            // object.
            meshinfo.LocalPosition.Add(Vector3.zero);
            meshinfo.LocalRotation.Add(Quaternion.identity);
            meshinfo.LocalScale.Add(Vector3.one);

        }
        meshinfo.HasContent = true;
        meshinfo.IsGenerating = false;
    }

    protected Mesh combineMeshes(List<MeshFilter> pieces)
    {
        CombineInstance[] combine = new CombineInstance[pieces.Count];

        for (int i = 0; i < pieces.Count; i++)
        {
            combine[i].mesh = pieces[i].sharedMesh;

            //Add to information
            Vector3 piecescale = pieces[i].transform.lossyScale;
            Vector3 targetpos = pieces[i].transform.position;
            Quaternion targetrot = pieces[i].transform.rotation;

            //Get local position
            Quaternion localRot = Quaternion.Inverse(this.transform.rotation) * targetrot;
            // Scale relative to this object, per axis: a piece of lossy scale 2 under content of
            // lossy scale 0.5 gets 4.
            piecescale.x = piecescale.x / this.transform.lossyScale.x;
            piecescale.y = piecescale.y / this.transform.lossyScale.y;
            piecescale.z = piecescale.z / this.transform.lossyScale.z;

            // Example: content at the origin and unscaled, piece at world (2,0,0) with scale 2 and
            // no rotation. localpos becomes (1,0,0), and vertex v maps to 2*(v+(1,0,0)) =
            // 2v+(2,0,0), its world placement.
            Vector3 localpos = Quaternion.Inverse(localRot) * this.transform.worldToLocalMatrix.MultiplyPoint(targetpos);
            localpos.x = localpos.x / piecescale.x;
            localpos.y = localpos.y / piecescale.y;
            localpos.z = localpos.z / piecescale.z;

            combine[i].transform = Matrix4x4.TRS(Vector3.zero, localRot, piecescale) * Matrix4x4.TRS(localpos, Quaternion.identity, Vector3.one); // rotated and scaled about the piece's place

        }

        Mesh m = new Mesh();
        // 32-bit indices let the combined mesh pass 65535 vertices.
        m.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        m.CombineMeshes(combine);
        m.RecalculateBounds();
        m.Optimize();
        m.OptimizeIndexBuffers();
        m.OptimizeReorderVertexBuffer();

        return m;
    }

    protected List<MeshFilter> GetMeshFilters(Transform root)
    {
        MeshRenderer[] renderers = root.GetComponentsInChildren<MeshRenderer>();
        List<MeshFilter> filters = new List<MeshFilter>();
        
        for (int n = 0; n < renderers.Length; n++)
        {
            if (renderers[n].gameObject.GetComponentInParent<ProceduralContentIgnore>())
                continue;
            //store the relative mesh
            MeshFilter mf = renderers[n].GetComponent<MeshFilter>();
            // Filters are kept even when they hold no mesh.
            if (mf)
            {
                filters.Add(mf);
            }
        }
        return filters;
    }

    public void ApplyCustomisation()
    {
        //Override materials
        if (MaterialOverride.Count > 0 || Modifiers.Count>0)
        {
           
            // The root holds the meshes the database produced, in stored-material order, so the
            // n-th override replaces the n-th stored material.
            ProceduralContentRoot root = this.GetComponentInChildren<ProceduralContentRoot>();
            MeshRenderer[] renderers = root.GetComponentsInChildren<MeshRenderer>();
            for (int n =0; n < renderers.Length; n++)
            {
                if (n < MaterialOverride.Count)
                    renderers[n].sharedMaterial = MaterialOverride[n];
            }

            //Call all modifiers
            for (int n = 0; n < Modifiers.Count; n++)
                Modifiers[n].ModifyProceduralResult(this,renderers, root);

        }
    }
}
