/*
 * Injects generated inclusion meshes into the gem mesh held by this object's MeshFilter. An
 * Inclusion_Base algorithm produces one MeshInstance per request. AddInclusion or
 * AddAdditionalInclusion checks that it lies inside the original mesh and fits the vertex cap,
 * then merges it into an accumulating mesh: the main one, or the one a manifest owns. FinalizeMesh
 * then rebuilds the filter's mesh from the untouched original plus every accumulated mesh, so the
 * original is never edited. ErrorHandling runs first in each entry point to fill in missing
 * references, and Reset puts the original back.
 */
using System;
using UnityEngine;

namespace Sollevik.AdvancedGemShader.Inclusion
{
    [RequireComponent(typeof(MeshFilter))]
    public class InclusionGenerator: MonoBehaviour
    {
        public MeshFilter _Filter;
        /// <summary>
        /// Source geometry that every FinalizeMesh rebuild starts from and every inside check tests
        /// against; Reset hands it back to the filter.
        /// </summary>
        public Mesh _OriginalMesh;
        public Inclusion_Base InclusionAlgorithm;
        public InclusionManifest[] AdditionalInclusion = new InclusionManifest[0];
        /// <summary>
        /// Passed negated as CombineMeshes' mergeSubMeshes, so true keeps the gem, the main
        /// inclusions and each additional set as separate submeshes.
        /// </summary>
        public bool AsSubMesh;

        /// <summary>
        /// Either this flag or SupressInsideCheck skips the containment test in AddInclusion.
        /// </summary>
        public bool IgnoreInsideCheck;
        [HideInInspector]
        public bool SupressInsideCheck;
        protected int instanceID;

        [HideInInspector]
        public Mesh __inclusionmesh;

        [NonSerialized]
        public int NumInclusions;

        [HideInInspector]
        public string Errors = "";

        [HideInInspector]
        public string Warnings = "";

        
        #region Interface
        
        /// <summary>
        /// Editor callback while the object is selected: lets the main algorithm, and each
        /// additional entry that has an algorithm, draw its preview.
        /// </summary>
        private void OnDrawGizmosSelected()
        {

            if (ErrorHandling())
                return;
            InclusionAlgorithm.Preview(this);


            for (int i = 0; i < AdditionalInclusion.Length; i++)
            {
                if (AdditionalInclusion[i].InclusionAlgorithm)
                {
                    AdditionalInclusion[i].InclusionAlgorithm.Preview(this);
                }
            }
        }

        public void AddInclusion()
        {
            if (ErrorHandling())
                return;
            var instance = InclusionAlgorithm.CreateInclusion(this);
            // A null instance means the algorithm produced nothing, and the call ends without
            // touching any mesh.
            if (instance == null)
                return;

            var instanceCombine = instance.GetCombineInstance();
            // Each transformed vertex of the new inclusion must pass the inside test against the
            // original. On failure the algorithm is told through InclusionInvalid and nothing is
            // merged.
            if (!SupressInsideCheck && !IgnoreInsideCheck && !IsMeshInsideMesh(_OriginalMesh, instanceCombine.mesh, instanceCombine.transform))
            {
                InclusionAlgorithm.InclusionInvalid(this);
                return;
            }

            var insideInstance = new CombineInstance();
            insideInstance.mesh = _OriginalMesh;
            insideInstance.transform = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, Vector3.one);


            CombineInstance inclusionInstance = new CombineInstance();
            inclusionInstance.mesh = __inclusionmesh;
            inclusionInstance.transform = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, Vector3.one);

            // Refuses the inclusion if the finished mesh would pass 64000 vertices. For example, a
            // 20000-vertex gem, 30000 existing inclusion vertices, 10000 additional vertices and a
            // 5000-vertex new piece total 65000, so the call returns unchanged.
            if (insideInstance.mesh.vertexCount + __inclusionmesh.vertexCount + AdditionalInclusionVertexCount() + instanceCombine.mesh.vertexCount > 64000)
                return;

            // inclusionInstance captured the old inclusion mesh before the field is reassigned
            // below. Without that order the merge would start from the new empty mesh and lose
            // earlier inclusions.
            var instances = new[] { inclusionInstance, instanceCombine };

            __inclusionmesh = new Mesh();
            __inclusionmesh.name = "__InclusionMesh";
            // Merges into one submesh and bakes each instance's matrix into its vertices, so the
            // new inclusion's position, rotation and scale become fixed in the mesh.
            __inclusionmesh.CombineMeshes(instances, true, true);


            FinalizeMesh();
        }

        /// <summary>
        /// Follows the same flow as AddInclusion for the manifest at index, using that manifest's
        /// algorithm, check flags and accumulated mesh, and counting the inclusion on the manifest.
        /// index must lie within AdditionalInclusion.
        /// </summary>
        public void AddAdditionalInclusion(int index)
        {
            if (ErrorHandling())
                return;
            if (AdditionalInclusion[index] == null)
                return;

            var manifest = AdditionalInclusion[index];
            var inclusionbase = AdditionalInclusion[index].InclusionAlgorithm;
            if (inclusionbase == null)
                return;

            //Generate Inclusion
            var instance = inclusionbase.CreateInclusion(this);
            if (instance == null)
                return;

            //Check if Inside of Material
            var instanceCombine = instance.GetCombineInstance();
            if (!manifest.SupressInsideCheck && !manifest.IgnoreInsideCheck && !IsMeshInsideMesh(_OriginalMesh, instanceCombine.mesh, instanceCombine.transform))
            {
                inclusionbase.InclusionInvalid(this);
                return;
            }

            //Combine Instances
            var insideInstance = new CombineInstance();
            insideInstance.mesh = _OriginalMesh;
            insideInstance.transform = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, Vector3.one);


            CombineInstance inclusionInstance = new CombineInstance();
            inclusionInstance.mesh = manifest.__inclusionmesh;
            inclusionInstance.transform = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, Vector3.one);

            if (insideInstance.mesh.vertexCount + __inclusionmesh.vertexCount + AdditionalInclusionVertexCount() + instanceCombine.mesh.vertexCount > 64000) // all that FinalizeMesh combines
                return;
            var instances = new[] { inclusionInstance, instanceCombine };

            //Combine Inclusion
            manifest.__inclusionmesh = new Mesh();
            manifest.__inclusionmesh.name = "__InclusionMesh";
            manifest.__inclusionmesh.CombineMeshes(instances, true, true);

            manifest.NumInclusions++;


            FinalizeMesh();
        }
        #endregion
        #region Internalfunctions

        // The vertices of the additional inclusions, which FinalizeMesh combines with the gem and its inclusions.
        int AdditionalInclusionVertexCount()
        {
            int count = 0;
            for (int i = 0; i < AdditionalInclusion.Length; i++)
                if (AdditionalInclusion[i] != null && AdditionalInclusion[i].__inclusionmesh != null)
                    count += AdditionalInclusion[i].__inclusionmesh.vertexCount;
            return count;
        }

        /// <summary>
        /// Builds a new mesh from the original, the main inclusion mesh and each additional mesh,
        /// all at identity, and gives it to the filter under the name Reset looks for.
        /// </summary>
        public void FinalizeMesh()
        {
            var insideInstance = new CombineInstance();
            insideInstance.mesh = _OriginalMesh;
            insideInstance.transform = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, Vector3.one);


            CombineInstance inclusionInstance = new CombineInstance();
            inclusionInstance.mesh = __inclusionmesh;
            inclusionInstance.transform = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, Vector3.one);


            // Slot 2 + i holds additional inclusion i, after the two leading slots for the gem and
            // the main inclusions; three additional entries give five instances.
            var instanceNew = new CombineInstance[2 + AdditionalInclusion.Length];
            instanceNew[0] = insideInstance;
            instanceNew[1] = inclusionInstance;

            for (int i = 0; i < AdditionalInclusion.Length; i++)
            {
                if (AdditionalInclusion[i] == null || AdditionalInclusion[i].__inclusionmesh == null)
                    continue;

                var combine = new CombineInstance();
                combine.mesh = AdditionalInclusion[i].__inclusionmesh;
                combine.transform = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, Vector3.one);
                instanceNew[2 + i] = combine;
            }



            _Filter.sharedMesh = new Mesh();
            // Reset relies on this name to tell a generated mesh from one assigned by hand.
            _Filter.sharedMesh.name = "MESH_WITH_INCLUSION";
            _Filter.sharedMesh.CombineMeshes(instanceNew, !AsSubMesh, true);
        }

        /// <summary>
        /// Restores the original mesh and empties the accumulated inclusion meshes and their
        /// counts. With ignoreAdditional true, the additional meshes and counts are kept.
        /// </summary>
        public void Reset(bool ignoreAdditional = false)
        {
            if (ErrorHandling())
                return;

            InclusionAlgorithm.Reset(this);
            // Only a mesh built by FinalizeMesh is destroyed, so an original placed directly in
            // the filter survives.
            if (_Filter.sharedMesh.name.Contains("MESH_WITH_INCLUSION"))
            {
                DestroyImmediate(_Filter.sharedMesh);
                _Filter.sharedMesh = _OriginalMesh;
            }

            // Clear keeps the mesh objects, so later merges start from them as empty meshes.
            if (__inclusionmesh)
                __inclusionmesh.Clear();
            NumInclusions = 0;


            if (!ignoreAdditional)
            {
                for (int i = 0; i < AdditionalInclusion.Length; i++)
                {
                    if (AdditionalInclusion[i].__inclusionmesh)
                        AdditionalInclusion[i].__inclusionmesh.Clear();
                    AdditionalInclusion[i].NumInclusions = 0;
                }
            }
        }


        /// <summary>
        /// Returns true when the caller must abort. Along the way it looks up a missing MeshFilter
        /// or algorithm on this object and creates empty inclusion meshes, so the other methods can
        /// read vertex counts. Each error replaces Errors rather than appending, so when several
        /// apply only the last one remains.
        /// </summary>
        public bool ErrorHandling()
        {
            bool shouldAbort = false;
            Errors = "";
            //One last failsafe for certain versions
            if (!_Filter)
            {
                _Filter = this.GetComponent<MeshFilter>();
            }

            if (!__inclusionmesh)
            {
                __inclusionmesh = new Mesh();
                __inclusionmesh.name = "__InclusionMesh";
            }

            for (int i = 0; i < AdditionalInclusion.Length; i++)
            {
                if (!AdditionalInclusion[i].__inclusionmesh)
                {
                    AdditionalInclusion[i].__inclusionmesh = new Mesh();
                    AdditionalInclusion[i].__inclusionmesh.name = "__AdditionalInclusionMesh_" + i;
                }
            }


            //Failsafe
            if (!_Filter)
            {
                Errors = "Impossible to inject inclusions. No Mesh Filter attached\n";
                return true;
            }


            if (!_Filter.sharedMesh)
            {
                // A filter without a mesh gets the original back, but this call still aborts; a
                // later call can then go ahead.
                if (_OriginalMesh)
                    _Filter.sharedMesh = _OriginalMesh;
                
                Errors = "Impossible to inject inclusions. No Mesh to inject into\n";
                return true;
            }

            //Failsafe
            if (!_OriginalMesh)
            {
                // A missing original or algorithm does not return at once, so the algorithm lookup
                // below still runs.
                Errors = "Original Mesh is missing.\n";
                shouldAbort = true;
            }

            if (!InclusionAlgorithm)
            {
                InclusionAlgorithm = this.GetComponent<Inclusion_Base>();
            }

            if (!InclusionAlgorithm)
            {
                Errors = "No inclusion algorithm is attached.\n";
                shouldAbort = true;
            }
            return shouldAbort;
        }


        /// <summary>
        /// Warns once the current mesh passes 63000 vertices, 1000 below the cap AddInclusion
        /// enforces. The return value only reports the warning; it stops nothing here.
        /// </summary>
        public bool GenerationNotSafety()
        {
            Warnings = "";
            if (_Filter && _Filter.sharedMesh && _Filter.sharedMesh.vertexCount > 63000)
            {
                Warnings += "- Gemstone comes close to its vertex limit!\n\n";
                Warnings += "- Generator will suspend injection if it would destroy the gem by exceeding the vertex limit!\n\n";

                return true;
            }

            return false;
        }


        public void OnDuplicate()
        {

        }



        /// <summary>
        /// Moves each inclusion vertex into the gem's space with the instance matrix and stops at
        /// the first one outside. An inclusion with no vertices counts as inside.
        /// </summary>
        private bool IsMeshInsideMesh(Mesh mesh, Mesh inclusion, Matrix4x4 inclusiontransform)
        {
            for (int i = 0; i < inclusion.vertices.Length; i++)
            {
                var point = inclusiontransform.MultiplyPoint3x4(inclusion.vertices[i]);
                if (!IsInsideMesh(mesh, point))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A point counts as inside only when it lies on no triangle plane's positive side, so the
        /// accepted region is the intersection of those half-spaces. A mesh with no triangles
        /// accepts every point.
        /// </summary>
        private bool IsInsideMesh(Mesh Mesh, Vector3 point)
        {
            var vertices = Mesh.vertices;
            var triangles = Mesh.triangles;
            var numTriangles = triangles.Length / 3;
            for (int i = 0; i < numTriangles; ++i)
            {
                var p0 = vertices[triangles[i * 3 + 0]];
                var p1 = vertices[triangles[i * 3 + 1]];
                var p2 = vertices[triangles[i * 3 + 2]];

                Plane plane = new Plane(p0, p1, p2);

                if (plane.GetSide(point))
                {
                    //the point is NOT inside the mesh bounds,
                    return false;
                }
            }

            return true;
        }
        #endregion
    }

}
