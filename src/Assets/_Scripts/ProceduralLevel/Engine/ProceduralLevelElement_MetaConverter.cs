/*
 * Builds voxel terrain and then converts it. Every single engine generates its block. Each
 * multiblock in turn generates, connects its generators and is waited on until idle. Finally
 * MetaConverter runs, and the coroutine waits until it stops working.
 */
using Sollevik.Utility;
using Sollevik.VoxelGen;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProceduralLevelElement_MetaConverter : ProceduralLevelElement
{
    public List<VoxelGenerator> Engines = new List<VoxelGenerator>();
    public List<VoxelGeneratorMultiblock> MultiBlocks = new List<VoxelGeneratorMultiblock>();

    public MetaToVoxelica MetaConverter;
    public override IProceduralLevelElement.LevelElementClassifier Classifier { get { return IProceduralLevelElement.LevelElementClassifier.None; } }

    protected override IEnumerator GenerateContent(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        for (int i = 0; i < Engines.Count; i++)
        {
            Engines[i].GenerateBlock();
        }
        yield return new WaitForFixedUpdate();
        for (int i = 0; i < MultiBlocks.Count; i++)
        {
            MultiBlocks[i].GenerateMultiBlock(0);
            MultiBlocks[i].ConnectGenerators();
            // Waiting for each multiblock before starting the next keeps only one multiblock
            // generating at a time.
            while (MultiBlocks[i].IsIdle == false)
            {
                yield return new WaitForFixedUpdate();
            }
        }
        // Conversion starts only after all blocks and multiblocks have finished.
        MetaConverter.Convert();
        while (MetaConverter.IsWorking)
        {
            yield return new WaitForFixedUpdate();
        }
    }
}
