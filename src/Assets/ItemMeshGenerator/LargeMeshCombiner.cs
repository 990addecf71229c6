/*
 * Packs mesh instances greedily, in array order, into groups whose vertex total stays within
 * MaxVertex, and turns each group into a child object with its own mesh and the shared material.
 * The combiner owns the parts and their meshes: Reset destroys both before each CombineMesh, and
 * SetMaterial updates the parts that already exist as well as later ones.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sollevik.Core.LMS
{
    /// <summary>
    /// Combines many mesh instances into child meshes of at most MaxVertex vertices each, all drawn with one material.
    /// </summary>
    public class LargeMeshCombiner : MonoBehaviour
    {
        public int MaxVertex = 65000;

        Material material;
        readonly List<GameObject> parts = new List<GameObject>();

        public void SetMaterial(Material mat)
        {
            material = mat;
            foreach (var part in parts)
                part.GetComponent<MeshRenderer>().sharedMaterial = mat;
        }

        /// <summary>Replaces the combined meshes with the given instances, filled into parts in their order.</summary>
        public void CombineMesh(CombineInstance[] instances, bool mergeSubMeshes)
        {
            Reset();
            var group = new List<CombineInstance>();
            int vertices = 0;
            foreach (var instance in instances)
            {
                if (!instance.mesh)
                    continue;
                // A group is closed only when it is non-empty, so a single mesh larger than
                // MaxVertex still gets a part of its own. With MaxVertex 65000, meshes of 40000,
                // 30000 and 20000 vertices give parts of 40000 and 50000.
                if (group.Count > 0 && vertices + instance.mesh.vertexCount > MaxVertex)
                {
                    AddPart(group, mergeSubMeshes);
                    group.Clear();
                    vertices = 0;
                }
                group.Add(instance);
                vertices += instance.mesh.vertexCount;
            }
            if (group.Count > 0)
                AddPart(group, mergeSubMeshes);
        }

        void AddPart(List<CombineInstance> group, bool mergeSubMeshes)
        {
            var part = new GameObject(name + "_" + parts.Count);
            part.transform.SetParent(transform, false);
            var mesh = new Mesh();
            mesh.name = part.name;
            // The third argument applies each instance's transform matrix to its vertices.
            mesh.CombineMeshes(group.ToArray(), mergeSubMeshes, true);
            part.AddComponent<MeshFilter>().sharedMesh = mesh;
            part.AddComponent<MeshRenderer>().sharedMaterial = material;
            parts.Add(part);
        }

        /// <summary>Removes the combined meshes.</summary>
        public void Reset()
        {
            foreach (var part in parts)
            {
                // Parts that were already destroyed elsewhere are skipped.
                if (!part)
                    continue;
                // The mesh is destroyed separately, because destroying the object does not free a
                // mesh created in AddPart.
                DestroyImmediate(part.GetComponent<MeshFilter>().sharedMesh);
                DestroyImmediate(part);
            }
            parts.Clear();
        }
    }
}
