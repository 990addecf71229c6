// Stand-in for the author's separate crystal package Sollevik.CrystalGenerator (not its code): the package grows crystal
// meshes. Here a crystal keeps its growth steps, one shard each (a box of ShardLength along a random direction from its
// centre), and shows them as one combined mesh on its MeshFilter; a crystal instance is a mesh with its placement.
using System.Collections.Generic;
using UnityEngine;

namespace Sollevik.CrystalGenerator
{
    public class CrystalInstance(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        public CombineInstance GetCombineInstance() => new CombineInstance { mesh = mesh, transform = Matrix4x4.TRS(position, rotation, scale) };
    }

    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class CrystalGenerator : MonoBehaviour
    {
        public float ShardLength = 1f;
        public float ShardWidth = 0.2f;

        readonly List<CrystalInstance> shards = new List<CrystalInstance>();
        Mesh shard;

        /// <summary>Grows one shard and rebuilds the crystal's mesh.</summary>
        public void CrystalGrowth()
        {
            if (!shard) shard = BoxMesh.Make("Shard", Vector3.zero, new Vector3(ShardWidth, ShardLength, ShardWidth));
            var rotation = Quaternion.Euler(Random.Range(-60f, 60f), Random.Range(0f, 360f), Random.Range(-60f, 60f));
            shards.Add(new CrystalInstance(shard, rotation * (Vector3.up * ShardLength / 2), rotation, Vector3.one));
            var mesh = new Mesh();
            mesh.name = "Crystal";
            mesh.CombineMeshes(shards.ConvertAll(s => s.GetCombineInstance()).ToArray());
            GetComponent<MeshFilter>().sharedMesh = mesh;
        }
    }
}
