/*
 * Builds voxel terrain during level generation, then settles and finalizes it. GenerateContent
 * gives every engine's world generator a seed string drawn from Unity's Random and runs them. It
 * then handles each multiblock in turn: it reseeds the multiblock's child world generators,
 * generates and connects them, and waits until the multiblock reports idle before moving on.
 * FinalizeContent rebuilds each multiblock's hulls with the same wait, and cleanContent tells
 * every multiblock to clean up.
 */
using Sollevik.VoxelGen;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PritaRel.Basics
{
    public class ProceduralLevelElement_VoxelWorld : ProceduralLevelElement
    {
        public List<VoxelGenerator> Engines = new();
        public List<VoxelGeneratorMultiblock> MultiBlocks = new();

        public override IProceduralLevelElement.LevelElementClassifier Classifier => IProceduralLevelElement.LevelElementClassifier.Terrain;

        protected override IEnumerator GenerateContent(ProceduralLevelGenerator proceduralLevelGenerator)
        {
            // All seeds are drawn before any Generate call, so Random draws made while generating
            // can't shift which seed a later engine gets.
            for (int i = 0; i < Engines.Count; i++)
            {
                if (Engines[i].worldgenerator)
                {
                    Engines[i].worldgenerator.WorldSeed = (Random.value).ToString();
                }
            }
            for (int i = 0; i < Engines.Count; i++)
            {
                if (Engines[i].worldgenerator)
                {
                    Engines[i].worldgenerator.Generate(Engines[i]);
                }
            }
            yield return new WaitForFixedUpdate();
            //Connect all multiblocks
            for (int i = 0; i < MultiBlocks.Count; i++)
            {
                var generators = MultiBlocks[i].GetComponentsInChildren<Sollevik.VoxelGen.World.WorldGenerator>();
                foreach (var generator in generators)
                {
                    generator.WorldSeed = (Random.value).ToString();
                }
                MultiBlocks[i].GenerateMultiWorld();
                MultiBlocks[i].ConnectGenerators();
                // IsIdle is polled once per physics step. The next multiblock starts only after
                // this one is idle, so multiblocks build one after another.
                while (!MultiBlocks[i].IsIdle)
                {
                    yield return new WaitForFixedUpdate();
                }
            }
            yield return new WaitForSeconds(1);
        }

        protected override IEnumerator FinalizeContent(ProceduralLevelGenerator proceduralLevelGenerator)
        {
            for (int i = 0; i < MultiBlocks.Count; i++)
            {
                MultiBlocks[i].RebuildHulls();
                while (!MultiBlocks[i].IsIdle)
                {
                    yield return new WaitForFixedUpdate();
                }
            }
            yield return new WaitForFixedUpdate();
        }

        protected override void cleanContent()
        {
            for (int i = 0; i < MultiBlocks.Count; i++)
            {
                MultiBlocks[i].CleanUpMultiblock();
            }
        }
    }
}
