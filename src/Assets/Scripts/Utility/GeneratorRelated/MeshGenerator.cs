/*
 * Static helpers for procedural geometry and export: building a single double-sided triangle,
 * picking random points in a box, and writing a mesh out as Wavefront OBJ text. MeshInstance pairs
 * a mesh with a position, rotation and scale. It turns them into a CombineInstance whose matrix
 * places the mesh when meshes are combined.
 */
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Sollevik.AdvancedGemShader.Inclusion
{
    public static class MeshGenerator
    {
        public static Mesh CreateTriangle(Vector3 PosA, Vector3 PosB, Vector3 PosC, float UVMultiplier = 1)
        {
            Mesh m = new Mesh();
            m.vertices = new Vector3[] { PosA, PosB, PosC };
            m.triangles = new int[] { 0, 1, 2, 2, 1, 0 }; // front and back
            // The first vertex's UV stays at the origin while the other two scale with
            // UVMultiplier, so the third reaches (UVMultiplier, UVMultiplier) and the texture
            // repeats across the triangle.
            m.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1) * UVMultiplier, new Vector2(1, 1) * UVMultiplier };
            m.RecalculateNormals();
            m.name = "PROCEDURAL_MESH";
            return m;
        }

        /// <summary>
        /// Each axis is drawn on its own from -1 to 1 and then scaled, giving a point in a box
        /// about the origin whose half-size is MultiplicatorX by MultiplicatorY by MultiplicatorZ.
        /// </summary>
        public static Vector3 CreateRandomPoint(float MultiplicatorX = 1, float MultiplicatorY = 1, float MultiplicatorZ = 1)
        {
            return new Vector3()
            {
                x = Random.Range(-1f, 1f) * MultiplicatorX,
                y = Random.Range(-1f, 1f) * MultiplicatorY,
                z = Random.Range(-1f, 1f) * MultiplicatorZ
            };
        }



        /// <summary>
        /// The file path is path and name joined as they stand, so path needs its own trailing
        /// separator. mats must hold at least one material per submesh.
        /// </summary>
        public static void MeshToFile(Mesh mf, Material[] mats, string name, string path)
        {
            using (StreamWriter sw = new StreamWriter(path + name)) // closed also when the mesh's text fails
                sw.Write(MeshToString(mf, mats, name));
        }

        private static string MeshToString(Mesh m, Material[] mats, string name)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("g ").Append(name).Append("\n");
            foreach (Vector3 v in m.vertices)
            {
                // Invariant culture keeps a dot as the decimal separator whatever the machine's
                // locale.
                sb.Append(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}\n", v.x, v.y, v.z));
            }
            sb.Append("\n");
            foreach (Vector3 v in m.normals)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "vn {0} {1} {2}\n", v.x, v.y, v.z));
            }
            sb.Append("\n");
            foreach (Vector3 v in m.uv)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "vt {0} {1}\n", v.x, (v.y )));
            }
            // Each submesh becomes one material group named after the matching entry of mats.
            for (int ii = 0; ii < m.subMeshCount; ii++)
            {
                sb.Append("\n");
                sb.Append("usemtl ").Append(mats[ii].name).Append("\n");
                sb.Append("usemap ").Append(mats[ii].name).Append("\n");

                int[] triangles = m.GetTriangles(ii);
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    // OBJ indices start at 1, hence the +1. The same index serves position, UV and
                    // normal because Unity keeps those arrays parallel.
                    sb.Append(string.Format("f {0}/{0}/{0} {1}/{1}/{1} {2}/{2}/{2}\n",
                        triangles[i] + 1, triangles[i + 1] + 1, triangles[i + 2] + 1));
                }
            }

            return sb.ToString();
        }

    }

    [System.Serializable]
    public class MeshInstance
    {
        public Mesh mesh;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;

        public MeshInstance(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            this.mesh = mesh;
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
        }

        public CombineInstance GetCombineInstance()
        {
            CombineInstance combineInstance = new CombineInstance();
            combineInstance.mesh = mesh;
            // TRS applies scale first, then rotation, then translation.
            combineInstance.transform = Matrix4x4.TRS(position, rotation, scale);
            return combineInstance;
        }
    }
}
