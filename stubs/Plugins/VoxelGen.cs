// Stand-in for the author's separate voxel engine Sollevik.VoxelGen ("Voxelica"), not its code: an engine of its own that
// is not rebuilt here. It keeps for real the voxel values that its callers write (per material dimension, on a grid over
// the block), the seeded world fill, the sphere brush of the modifiers and the state its callers wait on (the dirty voxel
// tree, idle hulls, locked hull updates). It builds no surface: a hull is one box around the filled voxels.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sollevik.VoxelGen
{
    /// <summary>
    /// One block of voxels over BlockSize units of its local space (from 0 to BlockSize on each axis): for each dimension a
    /// value from 0 (empty) to 255 (full) per cell of a grid of 2^MaxDepth cells a side. Edits make the voxel tree dirty; the
    /// next Update finishes it and, unless hull updates are locked, rebuilds the hulls under the block.
    /// </summary>
    public class VoxelGenerator : MonoBehaviour
    {
        public float BlockSize = 16f;
        public int MaxDepth = 4;
        public int DimensionCount = 1;
        public World.WorldGenerator worldgenerator;

        byte[][] voxels;
        bool hullDirty;

        public bool IsInitialized => voxels != null;
        public bool VoxelTreeDirty { get; private set; }
        public bool LockHullUpdates { get; set; }
        public bool IsIdle => !VoxelTreeDirty && !hullDirty;
        int Resolution => 1 << MaxDepth;
        float CellSize => BlockSize / Resolution;

        /// <summary>The block's place in a grid of blocks: its local position in block sizes.</summary>
        public Vector3Int ChunkHash
        {
            get
            {
                Vector3 p = transform.localPosition / BlockSize;
                return new Vector3Int((int)Math.Round(p.x), (int)Math.Round(p.y), (int)Math.Round(p.z));
            }
        }

        /// <summary>Setting it finishes the voxel tree at once.</summary>
        public bool Forcefinish
        {
            get => false;
            set { if (value) FinishTree(); }
        }

        /// <summary>Makes the block: every voxel of every dimension empty.</summary>
        public void GenerateBlock()
        {
            int count = Resolution * Resolution * Resolution;
            voxels = Enumerable.Range(0, Math.Max(DimensionCount, 1)).Select(_ => new byte[count]).ToArray();
            VoxelTreeDirty = true;
        }

        /// <summary>Sets the voxel cell at the given depth (0: the whole block, MaxDepth: one cell) that holds the local position.</summary>
        public void _SetVoxel(Vector3 position, byte depth, byte value, int dimension)
        {
            if (!IsInitialized || dimension < 0 || dimension >= voxels.Length) return;
            int span = Resolution >> Math.Min((int)depth, MaxDepth);
            Vector3Int cell = CellOf(position);
            if (!Inside(cell)) return;
            int x0 = cell.x / span * span, y0 = cell.y / span * span, z0 = cell.z / span * span;
            for (int x = x0; x < x0 + span; x++)
                for (int y = y0; y < y0 + span; y++)
                    for (int z = z0; z < z0 + span; z++)
                        voxels[dimension][Index(x, y, z)] = value;
            VoxelTreeDirty = true;
        }

        /// <summary>The value of the voxel that holds the local position (0 outside the block).</summary>
        public byte _GetVoxel(Vector3 position, int dimension)
        {
            Vector3Int cell = CellOf(position);
            return IsInitialized && dimension >= 0 && dimension < voxels.Length && Inside(cell) ? voxels[dimension][Index(cell.x, cell.y, cell.z)] : (byte)0;
        }

        /// <summary>Calls edit for each cell with its centre in local space; edit gives the cell's new value in the dimension.</summary>
        internal void EditCells(int dimension, Func<Vector3, byte, byte> edit)
        {
            if (!IsInitialized || dimension < 0 || dimension >= voxels.Length) return;
            for (int x = 0; x < Resolution; x++)
                for (int y = 0; y < Resolution; y++)
                    for (int z = 0; z < Resolution; z++)
                    {
                        int i = Index(x, y, z);
                        voxels[dimension][i] = edit(new Vector3(x + 0.5f, y + 0.5f, z + 0.5f) * CellSize, voxels[dimension][i]);
                    }
            VoxelTreeDirty = true;
        }

        public void Rebuild() => hullDirty = true;

        public void CleanUp()
        {
            voxels = null;
            VoxelTreeDirty = false;
            hullDirty = true;
        }

        void Update()
        {
            if (VoxelTreeDirty) FinishTree();
            if (hullDirty && !LockHullUpdates)
            {
                hullDirty = false;
                foreach (var hull in GetComponentsInChildren<Visualisation.BasicNativeVisualHull>(true))
                    hull.Show(FilledBounds());
            }
        }

        void FinishTree()
        {
            VoxelTreeDirty = false;
            hullDirty = true;
        }

        // The local box around the voxels that are at least half full in any dimension (empty when there are none).
        Bounds? FilledBounds()
        {
            if (!IsInitialized) return null;
            Bounds? bounds = null;
            for (int x = 0; x < Resolution; x++)
                for (int y = 0; y < Resolution; y++)
                    for (int z = 0; z < Resolution; z++)
                    {
                        if (!voxels.Any(d => d[Index(x, y, z)] >= 128)) continue;
                        var cell = new Bounds(new Vector3(x + 0.5f, y + 0.5f, z + 0.5f) * CellSize, Vector3.one * CellSize);
                        if (bounds is Bounds b) { b.Encapsulate(cell); bounds = b; }
                        else bounds = cell;
                    }
            return bounds;
        }

        Vector3Int CellOf(Vector3 position) => new Vector3Int((int)Math.Floor(position.x / CellSize), (int)Math.Floor(position.y / CellSize), (int)Math.Floor(position.z / CellSize));
        bool Inside(Vector3Int c) => c.x >= 0 && c.y >= 0 && c.z >= 0 && c.x < Resolution && c.y < Resolution && c.z < Resolution;
        int Index(int x, int y, int z) => (x * Resolution + y) * Resolution + z;
    }

    /// <summary>A grid of voxel blocks (its child generators), each with a world generator of its own.</summary>
    public class VoxelGeneratorMultiblock : MonoBehaviour
    {
        VoxelGenerator[] Blocks => GetComponentsInChildren<VoxelGenerator>();

        public bool IsIdle => Blocks.All(b => b.IsIdle);

        /// <summary>Makes every block, each voxel of dimension 0 set to the value.</summary>
        public void GenerateMultiBlock(int value)
        {
            foreach (var block in Blocks)
            {
                block.GenerateBlock();
                if (value != 0) block._SetVoxel(Vector3.zero, 0, (byte)Mathf.Clamp(value, 0, 255), 0);
            }
        }

        /// <summary>Fills every block from the world generator on it or under it.</summary>
        public void GenerateMultiWorld()
        {
            foreach (var block in Blocks)
            {
                var world = block.worldgenerator ? block.worldgenerator : block.GetComponentInChildren<World.WorldGenerator>();
                if (world) world.Generate(block);
                else block.GenerateBlock();
            }
        }

        /// <summary>Joins neighbouring blocks: the seams between them are remade with their hulls.</summary>
        public void ConnectGenerators()
        {
            foreach (var block in Blocks) block.Rebuild();
        }

        public void RebuildHulls()
        {
            foreach (var block in Blocks) block.Rebuild();
        }

        public void CleanUpMultiblock()
        {
            foreach (var block in Blocks) block.CleanUp();
        }
    }
}

namespace Sollevik.VoxelGen.World
{
    /// <summary>Fills a block with ground from its seed: the same seed gives the same ground.</summary>
    public class WorldGenerator : MonoBehaviour
    {
        public string WorldSeed = "";
        [Range(0, 1)] public float GroundHeight = 0.5f;
        [Range(0, 1)] public float Roughness = 0.25f;

        /// <summary>Each column of the block is full (255 in dimension 0) up to a height that varies smoothly along x and z.</summary>
        public void Generate(VoxelGenerator target)
        {
            if (!target.IsInitialized) target.GenerateBlock();
            uint hash = 2166136261;
            foreach (char c in WorldSeed ?? "") hash = (hash ^ c) * 16777619;
            var random = new System.Random((int)hash);
            float[] lattice = Enumerable.Range(0, 64).Select(_ => (float)random.NextDouble()).ToArray();
            float Noise(float u) { int i = (int)Math.Floor(u); float t = u - i; t = t * t * (3 - 2 * t); return Mathf.Lerp(lattice[i & 63], lattice[(i + 1) & 63], t); }
            float size = target.BlockSize;
            var origin = target.transform.localPosition;
            target.EditCells(0, (local, value) =>
            {
                float height = size * (GroundHeight + Roughness * (Noise((origin.x + local.x) / size * 4f) * 0.7f + Noise((origin.z + local.z) / size * 4f + 17f) * 0.3f - 0.5f));
                return local.y < height ? (byte)255 : (byte)0;
            });
        }
    }
}

namespace Sollevik.VoxelGen.Modify
{
    /// <summary>A shape of a voxel brush, around the brush's centre in the brush's local space.</summary>
    public abstract class VoxelShape : ScriptableObject
    {
        public abstract bool Contains(Vector3 offset);
    }

    public class VoxelShape_Sphere : VoxelShape
    {
        public float Radius = 1f;
        public override bool Contains(Vector3 offset) => offset.sqrMagnitude <= Radius * Radius;
    }

    [Serializable]
    public class VoxelModifierTargeting
    {
        public List<VoxelGenerator> AlwaysModify = new List<VoxelGenerator>();
    }

    [Serializable]
    public class VoxelModifierShape
    {
        public VoxelShape VoxelShape;
    }

    /// <summary>A brush: moves the voxels of its targets inside its shape toward Value by Opacity (Value 0 carves, 255 fills).</summary>
    public class VoxelModifier_V2 : MonoBehaviour
    {
        public VoxelModifierTargeting TargetingModule = new VoxelModifierTargeting();
        public VoxelModifierShape ShapeModule = new VoxelModifierShape();
        [Range(0, 1)] public float Opacity = 1f;
        public byte Value;
        public int Dimension;

        public void ApplyVoxelModifier(Vector3 worldPosition)
        {
            if (!ShapeModule.VoxelShape) return;
            foreach (var target in TargetingModule.AlwaysModify.Where(t => t))
                target.EditCells(Dimension, (cell, value) =>
                    ShapeModule.VoxelShape.Contains(transform.InverseTransformPoint(target.transform.TransformPoint(cell)) - transform.InverseTransformPoint(worldPosition))
                        ? (byte)Mathf.RoundToInt(Mathf.Lerp(value, Value, Opacity)) : value);
        }
    }
}

namespace Sollevik.VoxelGen.Visualisation
{
    /// <summary>The visible hull of the voxel block above it: a box around its filled voxels, and the box collider if it has one.</summary>
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class BasicNativeVisualHull : MonoBehaviour
    {
        bool invisible;

        public bool Invisible
        {
            get => invisible;
            set { invisible = value; GetComponent<MeshRenderer>().enabled = !value; }
        }

        internal void Show(Bounds? box)
        {
            var mesh = box is Bounds b ? BoxMesh.Make("Hull", b.center, b.size) : new Mesh();
            GetComponent<MeshFilter>().sharedMesh = mesh;
            if (GetComponent<BoxCollider>() is BoxCollider collider)
            {
                collider.center = box?.center ?? Vector3.zero;
                collider.size = box?.size ?? Vector3.zero;
            }
        }
    }
}
