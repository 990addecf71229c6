/*
 * Converts metaball generator chunks into voxel data spread over many frames. Convert copies the
 * Conversions list into a queue and creates a new iterator from processConversion. Update advances
 * that iterator one step per call while the queue is not empty, and OnDrawGizmos calls Update so
 * the work also advances in the editor. Each manifest at the head of the queue is validated,
 * written into its VoxelGenerator cell by cell, then dequeued. After each dequeue every configured
 * generator is rebuilt.
 */
using Sollevik.Metaball;
using Sollevik.VoxelGen;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MetaToVoxelica : MonoBehaviour
{
    [System.Serializable]
    public class ConversionManifest
    {
        public VoxelGenerator Voxelica;
        public MetaballGenerator MetaGenerator;
        public Vector3Int TargetChunk;
        public int Width;
        public int Cell_Subdivision;
        public int Depth;
        public bool UseVoxelicaChunk;

        /// <summary>
        /// A manifest is processed only when both generators are assigned and the metaball
        /// generator reports that it is initialized. A manifest that fails this check is still
        /// dequeued, with no conversion done.
        /// </summary>
        internal bool Validate()
        {
            if (Voxelica == null) return false;
            if (MetaGenerator == null) return false;
            if(!MetaGenerator.Initialized) return false;
            return true;
        }
    }
    private Queue<ConversionManifest> ConversionQueue = new Queue<ConversionManifest>();
    public List<ConversionManifest> Conversions = new List<ConversionManifest>();
    private IEnumerator conversionRoutine;
    /// <summary>
    /// Stays true until the last queued manifest has been dequeued, including the yields spent
    /// waiting on voxel tree updates.
    /// </summary>
    public bool IsWorking { get { return ConversionQueue.Count > 0; } }

    private void OnDrawGizmos()
    {
        Update();
    }

    // Update is called once per frame
    public void Update()
    {
        if(ConversionQueue.Count > 0)
        {
            conversionRoutine.MoveNext();
        }
    }

    /// <summary>
    /// Calling this again while work is pending adds the list a second time and replaces the
    /// iterator. The new iterator restarts the manifest at the head of the queue from its first
    /// dimension.
    /// </summary>
    public void Convert()
    {
        for (int i = 0; i < Conversions.Count; i++)
        {
            ConversionQueue.Enqueue(Conversions[i]);
        }
        conversionRoutine = processConversion();
    }

    public IEnumerator processConversion()
    {
        while(true)
        {
            if (ConversionQueue.Count > 0)
            {
                var currentconversion = ConversionQueue.Peek();
                if(currentconversion.Validate())
                {
                    var dimensions = currentconversion.MetaGenerator.ChunkTemplate.FourthDimensionLength;
                    // Dimensions run in order until either generator runs out of them. The first
                    // dimension beyond Voxelica.DimensionCount, or a missing chunk, ends the loop
                    // for this manifest.
                    for (int dim = 0; dim < dimensions; dim++)
                    {
                        if (dim < currentconversion.Voxelica.DimensionCount)
                        {
                            Vector3Int chunkF = currentconversion.TargetChunk;
                            if(currentconversion.UseVoxelicaChunk)
                            {
                                // With UseVoxelicaChunk set, the voxel generator's own ChunkHash
                                // replaces TargetChunk as the chunk coordinate.
                                chunkF = currentconversion.Voxelica.ChunkHash;
                            }

                            Sollevik.Metaball.MetaGeneratorChunk chunk = currentconversion.MetaGenerator.GetChunk(chunkF.x, chunkF.y, chunkF.z);

                            if (chunk == null) break;

                            if(!currentconversion.Voxelica.IsInitialized)
                            {
                                currentconversion.Voxelica.GenerateBlock();
                            }

                            //allocated space for sub division
                            float cellsize = chunk.RootSize / currentconversion.Cell_Subdivision;
                            // Example: a root size of 64 with Cell_Subdivision 4 gives cells of 16
                            // units. With Width 8, voxels are 2 units, and cellCount is 4³ = 64
                            // cells.
                            float voxelSize = cellsize / currentconversion.Width;

                            int cellCount = currentconversion.Cell_Subdivision * currentconversion.Cell_Subdivision * currentconversion.Cell_Subdivision;

                            //iterate the small grid cells overriding the results
                            for (int cell = 0; cell < cellCount; cell++)
                            {
                                // The converter keeps its output in static CurrentResult arrays,
                                // which each call overwrites. That is why the results are copied
                                // into the voxel generator before the next cell is converted.
                                MetaToUniformGridConverter.ConvertChunk(chunk.Offset, cell, cellsize, voxelSize, currentconversion.Width, currentconversion.Cell_Subdivision, chunk.Data[dim]);

                                for (int j = 0; j < MetaToUniformGridConverter.CurrentResult.Length; j++)
                                {
                                    // Values are clamped to 0–255 before the byte cast. Depth is
                                    // cast to a byte without clamping.
                                    var value = Mathf.Clamp(MetaToUniformGridConverter.CurrentResult[j], 0, 255);
                                    var pos = MetaToUniformGridConverter.CurrentResult_Position[j];
                                    currentconversion.Voxelica._SetVoxel(pos, (byte)currentconversion.Depth, (byte)value, dim);
                                }
                                currentconversion.Voxelica.Forcefinish = true;
                                // Forces the voxel generator to finish, then yields one frame at a
                                // time while its tree is dirty. No further cell is written before
                                // the previous one has been applied.
                                while (currentconversion.Voxelica.VoxelTreeDirty)
                                {
                                    yield return null;
                                }
                            }
                        }
                        else break;
                    }
                }
                ConversionQueue.Dequeue();
            }

            for (int i = 0; i < Conversions.Count; i++)
            {
                if (Conversions[i].Voxelica) // an unset entry is skipped, as Validate does
                    Conversions[i].Voxelica.Rebuild();
            }
            yield return null;
        }
    }
}
