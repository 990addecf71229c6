/*
 * Drives level generation over the element components on this object's direct children, in
 * hierarchy order. Generate seeds Unity's global Random from Seed and applies the difficulty
 * modifiers. It then runs every active child's generate step, followed by every active child's
 * finalize step, waiting on each before the next. Finally it raises OnGenerationComplete and sets
 * GenerationFinished. Elements draw their random numbers from the same global state, including
 * through GetRandomNumber. Once generation has finished, Update hands objects queued for balancing
 * to the balancer and the modifier engine each frame.
 */
using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Collections;
using System;

namespace PritaRel.Basics
{
    /// <summary>
    /// The main Level Generator that uses various modular scripts put in the children to procedurly generate a level
    /// by orchestrating and executed the children one by one
    /// </summary>
    public class ProceduralLevelGenerator : MonoBehaviour
    {
        /// <summary>
        /// This event is static, so listeners registered here hear every generator.
        /// InstantGenerateLevel and CleanUp raise it too.
        /// </summary>
        public static Action<ProceduralLevelGenerator> OnGenerationComplete;

        public static List<GameObject> GeneratedObjects = new();

        public string Seed;
        public bool IsGenerating = false;
        public bool GenerationFinished = false;
        [NonSerialized]
        public string GenerationMessage;
        int currentseed;

        IEnumerator Generate()
        {
            // Reseeding from the stable hash of Seed makes the same Seed start the same sequence
            // of Random draws.
            currentseed = Seed.GetStableHashCode();
            Random.InitState(currentseed);

            IsGenerating = true;
            yield return new WaitForFixedUpdate();
            //Initilize all Modifiers for the specified difficulty
            ModifierEngine.Instance.InitializeModifiers(GamePlayStatics.Settings.DifficultySettings.Difficulty);
            //Apply level Modifiers
            ModifierEngine.Instance.ApplyLevelModifiers(this);
            //Generate all Dimensions one by one
            var childs = transform.childCount;
            // The child count is read once. Children whose GameObject is inactive in the hierarchy
            // are skipped in both passes.
            for (int i = 0; i < childs; i++)
            {
                var child = transform.GetChild(i);
                if (child.gameObject.activeInHierarchy)
                {
                    var element = child.GetComponent<IProceduralLevelElement>();
                    if (element != null)
                    {
                        GenerationMessage = element.GeneratorMessage();
                        yield return element.GenerateLevelElements(this);
                    }
                }
            }

            // Finalizing starts only after every element has generated, so finalize steps run with
            // all generated content already in place.
            for (int i = 0; i < childs; i++)
            {
                var child = transform.GetChild(i);
                if (child.gameObject.activeInHierarchy)
                {
                    var element = child.GetComponent<IProceduralLevelElement>();
                    if (element != null)
                    {
                        GenerationMessage = "Finalize Dimension";
                        yield return element.FinalizeLevelElements(this);
                    }
                }
            }
            IsGenerating = false;
            // Listeners run while GenerationFinished is still false. Update starts draining the
            // balancing queue only after that flag is set.
            OnGenerationComplete?.Invoke(this);
            GenerationFinished = true;
        }
        public float GetRandomNumber(float min, float max)
        {
            return Random.Range(min, max);
        }
        /// <summary>
        /// This integer overload has an exclusive upper bound: GetRandomNumber(0, 3) returns 0, 1
        /// or 2.
        /// </summary>
        public int GetRandomNumber(int min, int max)
        {
            return Random.Range(min, max);
        }

        public void GenerateLevel()
        {
            if (!IsGenerating)
            {
                StartCoroutine(Generate());
            }
        }

        public void GenerateRandomLevel()
        {
            // Builds a 256-character seed, each character code in 0..255, from the current Random
            // state, so the new Seed follows from whatever state the previous run left behind.
            Seed = "";
            for (int i = 0; i < 256; i++)
            {
                Seed += System.Convert.ToChar(Random.Range(0, 256));
            }
            if (!IsGenerating)
            {
                StartCoroutine(Generate());
            }
        }

        /// <summary>
        /// Runs every child's DebugGenerate at once, inactive children included, without the
        /// modifier setup or the finalize pass.
        /// </summary>
        public void InstantGenerateLevel()
        {
            currentseed = Seed.GetStableHashCode();
            Random.InitState(currentseed);

            var childs = transform.childCount;
            for (int i = 0; i < childs; i++)
            {
                var child = transform.GetChild(i);

                var element = child.GetComponent<IProceduralLevelElement>();
                if (element != null)
                {
                    element.DebugGenerate(this);
                }
            }
            OnGenerationComplete?.Invoke(this);
        }

        public void CleanUp()
        {
            currentseed = Seed.GetStableHashCode();
            Random.InitState(currentseed);

            var childs = transform.childCount;
            for (int i = 0; i < childs; i++)
            {
                var child = transform.GetChild(i);

                var element = child.GetComponent<IProceduralLevelElement>();
                if (element != null)
                {
                    element.CleanUp();
                }


            }
            OnGenerationComplete?.Invoke(this);

            // Clears the static list that is shared across all generators.
            GeneratedObjects.Clear();
        }

        void Update()
        {
            if (GenerationFinished)
            {
                while (ProceduralGameBalancerTarget.RequiresBalancingQueue.TryDequeue(out var obj))
                {
                    if (obj.data.Classifier == GameobjectData.ObjectClassifier.SmallPlattform)
                    {
                        Debug.Log("Small Plattform");
                    }
                    ProceduralGameBalancer.Instance.RebalanceObject(obj);
                    ModifierEngine.Instance.ApplyObjectModifier(obj);
                }
            }
        }
    }

}
