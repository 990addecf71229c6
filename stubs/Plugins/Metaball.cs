// Stand-in for the author's separate metaball engine Sollevik.Metaball, not its code: an engine of its own that is not
// rebuilt here. It keeps for real the metaballs registered with a generator and the field they sum at a point, which its
// chunks hand to the uniform-grid converter, and the state its callers wait on. It builds no surface: each metaball
// is drawn as one box under the generator's chunk root.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sollevik.Metaball
{
    /// <summary>How the field is split: chunks of ChunkSize units, ChunkCount of them a side, FourthDimensionLength layers.</summary>
    [Serializable]
    public class MetaChunkTemplate
    {
        public int FourthDimensionLength = 1;
        public float ChunkSize = 16f;
        public Vector3Int ChunkCount = new Vector3Int(1, 1, 1);
    }

    /// <summary>The sum of the metaballs of one layer at a point: each adds Value·(1 - (d/R)²)² within its radius R.</summary>
    public class MetaField
    {
        internal readonly List<(Vector3 center, float radius, float value)> Balls = new List<(Vector3, float, float)>();

        public float Sample(Vector3 point)
        {
            float sum = 0f;
            foreach (var (center, radius, value) in Balls)
            {
                float q = (point - center).sqrMagnitude / (radius * radius);
                if (q < 1f) sum += value * (1f - q) * (1f - q);
            }
            return sum;
        }
    }

    /// <summary>One chunk of the field: its size, its offset in the generator's local space and a field per layer.</summary>
    public class MetaGeneratorChunk
    {
        public float RootSize;
        public Vector3 Offset;
        public MetaField[] Data;
    }

    /// <summary>The parent of the generator's drawn chunk meshes.</summary>
    public class MetaGenerator_ChunkRoot : MonoBehaviour { }

    public class MetaballGenerator : MonoBehaviour
    {
        public Transform MetaObjectsRoot;
        public MetaChunkTemplate ChunkTemplate = new MetaChunkTemplate();
        public Material Material;

        readonly List<MetaBall_GameObject> balls = new List<MetaBall_GameObject>();
        bool dirty;

        public bool Initialized { get; private set; }
        public bool IsIdle => !dirty;

        /// <summary>Starts the field with the active metaballs under MetaObjectsRoot; Update draws it.</summary>
        public void _Generate()
        {
            Initialized = true;
            if (MetaObjectsRoot)
                foreach (var ball in MetaObjectsRoot.GetComponentsInChildren<MetaBall_GameObject>())
                    if (!balls.Contains(ball)) balls.Add(ball);
            dirty = true;
        }

        public void EnableMetaObject(MetaBall_GameObject metaObject)
        {
            if (!balls.Contains(metaObject)) balls.Add(metaObject);
            dirty = true;
        }

        public void Update()
        {
            if (!dirty || !Initialized) return;
            var root = GetComponentInChildren<MetaGenerator_ChunkRoot>(true);
            if (!root)
            {
                root = new GameObject("ChunkRoot").AddComponent<MetaGenerator_ChunkRoot>();
                root.transform.SetParent(transform, false);
            }
            foreach (Transform old in root.transform.Cast<Transform>().ToList()) DestroyImmediate(old.gameObject);
            foreach (var (center, radius, value) in Live().Where(b => b.value > 0f))
            {
                var piece = new GameObject("Chunk");
                piece.transform.SetParent(root.transform, false);
                piece.transform.localPosition = center;
                piece.transform.localScale = Vector3.one * (2f * radius);
                piece.AddComponent<MeshFilter>().sharedMesh = BoxMesh.Make("MetaChunk", Vector3.zero, Vector3.one);
                piece.AddComponent<MeshRenderer>().sharedMaterial = Material;
            }
            dirty = false;
        }

        public void CleanUp()
        {
            balls.Clear();
            var root = GetComponentInChildren<MetaGenerator_ChunkRoot>(true);
            if (root) foreach (Transform old in root.transform.Cast<Transform>().ToList()) DestroyImmediate(old.gameObject);
            Initialized = false;
            dirty = false;
        }

        /// <summary>The chunk at the grid position, or null outside the template's chunks.</summary>
        public MetaGeneratorChunk GetChunk(int x, int y, int z)
        {
            var count = ChunkTemplate.ChunkCount;
            if (x < 0 || y < 0 || z < 0 || x >= count.x || y >= count.y || z >= count.z) return null;
            var chunk = new MetaGeneratorChunk
            {
                RootSize = ChunkTemplate.ChunkSize,
                Offset = new Vector3(x, y, z) * ChunkTemplate.ChunkSize,
                Data = Enumerable.Range(0, ChunkTemplate.FourthDimensionLength).Select(_ => new MetaField()).ToArray()
            };
            foreach (var ball in balls.Where(b => b && b.gameObject.activeInHierarchy && b.Dimension >= 0 && b.Dimension < chunk.Data.Length))
                chunk.Data[ball.Dimension].Balls.Add(Placed(ball));
            return chunk;
        }

        IEnumerable<(Vector3 center, float radius, float value)> Live() => balls.Where(b => b && b.gameObject.activeInHierarchy).Select(Placed);

        // A ball in the generator's local space, its radius scaled with its object.
        (Vector3, float, float) Placed(MetaBall_GameObject ball) =>
            (transform.InverseTransformPoint(ball.transform.position), ball.Radius * ball.transform.lossyScale.x / transform.lossyScale.x, ball.InitialValue);
    }

    /// <summary>A metaball: its radius, its value (negative values carve) and the layer it adds to.</summary>
    public class MetaBall_GameObject : MonoBehaviour
    {
        public float Radius = 1f;
        public float InitialValue = 1f;
        public int Dimension;
        public MetaballGenerator generator;

        /// <summary>Shows the ball and registers it with its generator.</summary>
        public void SetEnabled()
        {
            gameObject.SetActive(true);
            if (generator) generator.EnableMetaObject(this);
        }
    }

    /// <summary>Samples a chunk's field on a uniform grid: one cell of a Subdivision³ split of the chunk, Width³ samples.</summary>
    public static class MetaToUniformGridConverter
    {
        public static float[] CurrentResult = new float[0];
        public static Vector3[] CurrentResult_Position = new Vector3[0];

        /// <summary>The field (as 0-255, 255 where it sums to 1) and the position of each sample, at the centres of the cell's voxels.</summary>
        public static void ConvertChunk(Vector3 chunkOffset, int cellIndex, float cellSize, float voxelSize, int width, int cellSubdivision, MetaField data)
        {
            Vector3 cell = chunkOffset + new Vector3(cellIndex % cellSubdivision, cellIndex / cellSubdivision % cellSubdivision, cellIndex / (cellSubdivision * cellSubdivision)) * cellSize;
            int count = width * width * width;
            if (CurrentResult.Length != count)
            {
                CurrentResult = new float[count];
                CurrentResult_Position = new Vector3[count];
            }
            for (int i = 0; i < count; i++)
            {
                var p = cell + new Vector3(i % width + 0.5f, i / width % width + 0.5f, i / (width * width) + 0.5f) * voxelSize;
                CurrentResult_Position[i] = p;
                CurrentResult[i] = data.Sample(p) * 255f;
            }
        }
    }
}
