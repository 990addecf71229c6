// Stand-in for the Unity engine (not Unity's code): Mesh, MeshFilter and CombineInstance, written from Unity's documented behaviour.
// A mesh keeps its data (vertices, normals, uv, triangles by submesh) and its bounds; nothing is uploaded or drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        Bounds m_Bounds;

        // The arrays are copied in and out, as Unity's are, so a mesh never shares its data.
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])m_UV.Clone(); set => m_UV = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public int vertexCount => m_Vertices.Length;
        public Rendering.IndexFormat indexFormat { get; set; }
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        /// <summary>The triangles of every submesh, one after another; setting them makes the mesh one submesh.</summary>
        public int[] triangles
        {
            get => m_SubMeshes.SelectMany(t => t).ToArray();
            set { m_SubMeshes = new List<int[]> { Checked(value ?? new int[0]) }; RecalculateBounds(); }
        }

        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                while (m_SubMeshes.Count > Math.Max(value, 0)) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
                while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
            }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) throw new IndexOutOfRangeException("Failed getting triangles. Submesh index is out of bounds.");
            return (int[])m_SubMeshes[submesh].Clone();
        }

        public void SetTriangles(List<int> triangles, int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }
            m_SubMeshes[submesh] = Checked(triangles.ToArray());
            RecalculateBounds();
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0) uv = uvs.ToArray();
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_UV = new Vector2[0];
            m_SubMeshes = new List<int[]> { new int[0] };
            m_Bounds = default;
        }

        // Reordering for the GPU's caches: nothing is drawn here, so the data stays as it is.
        public void Optimize() { }
        public void OptimizeIndexBuffers() { }
        public void OptimizeReorderVertexBuffer() { }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

        // Each vertex gets the normalised sum of the normals of the triangles it belongs to.
        public void RecalculateNormals()
        {
            var sums = new Vector3[m_Vertices.Length];
            foreach (var t in m_SubMeshes)
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 n = Vector3.Cross(m_Vertices[t[i + 1]] - m_Vertices[t[i]], m_Vertices[t[i + 2]] - m_Vertices[t[i]]).normalized;
                    sums[t[i]] += n; sums[t[i + 1]] += n; sums[t[i + 2]] += n;
                }
            m_Normals = sums.Select(n => n.normalized).ToArray();
        }

        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);

        /// <summary>Each instance adds its mesh's submesh subMeshIndex, moved by its matrix when useMatrices; merged into one submesh or one submesh each.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var parts = combine.Where(c => c.mesh).ToArray();
            bool withNormals = parts.Any(c => c.mesh.m_Normals.Length > 0), withUV = parts.Any(c => c.mesh.m_UV.Length > 0);
            var newVertices = new List<Vector3>();
            var newNormals = new List<Vector3>();
            var newUV = new List<Vector2>();
            var newSubMeshes = new List<int[]>();
            foreach (var part in parts)
            {
                Mesh mesh = part.mesh;
                Matrix4x4 m = useMatrices ? part.transform : Matrix4x4.identity;
                int offset = newVertices.Count;
                newVertices.AddRange(mesh.m_Vertices.Select(v => m.MultiplyPoint3x4(v)));
                if (withNormals)
                    newNormals.AddRange(mesh.m_Normals.Length == mesh.m_Vertices.Length
                        ? mesh.m_Normals.Select(n => (m.MultiplyPoint3x4(n) - m.MultiplyPoint3x4(Vector3.zero)).normalized)
                        : new Vector3[mesh.m_Vertices.Length]);
                if (withUV) newUV.AddRange(mesh.m_UV.Length == mesh.m_Vertices.Length ? mesh.m_UV : new Vector2[mesh.m_Vertices.Length]);
                int index = Mathf.Clamp(part.subMeshIndex, 0, mesh.m_SubMeshes.Count - 1);
                newSubMeshes.Add(mesh.m_SubMeshes[index].Select(i => i + offset).ToArray());
            }
            m_Vertices = newVertices.ToArray();
            m_Normals = newNormals.ToArray();
            m_UV = newUV.ToArray();
            m_SubMeshes = mergeSubMeshes || newSubMeshes.Count == 0 ? new List<int[]> { newSubMeshes.SelectMany(t => t).ToArray() } : newSubMeshes;
            RecalculateBounds();
        }

        int[] Checked(int[] indices)
        {
            if (indices.Length % 3 != 0 || indices.Any(i => i < 0 || i >= m_Vertices.Length))
                throw new ArgumentException("Failed setting triangles. Some indices are referencing out of bounds vertices.");
            return indices;
        }

        internal override Object Duplicate() =>
            new Mesh { name = name, m_Vertices = m_Vertices, m_Normals = m_Normals, m_UV = m_UV, m_SubMeshes = new List<int[]>(m_SubMeshes), m_Bounds = m_Bounds };
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] internal Mesh m_Mesh;
        bool instanced;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; instanced = false; } }

        // The first read gives the filter its own copy of the shared mesh (a new mesh if none is set), as Unity does.
        public Mesh mesh
        {
            get
            {
                if (!instanced || !m_Mesh)
                {
                    m_Mesh = m_Mesh ? (Mesh)m_Mesh.Duplicate() : new Mesh();
                    m_Mesh.name = m_Mesh.name.Length > 0 ? m_Mesh.name + " Instance" : "";
                    instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; instanced = true; }
        }
    }
}
