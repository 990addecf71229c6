/*
 * Base level element that builds a level tree depth-first. Each element runs its own content step
 * and then recurses into its active child elements, first in a generate pass and later in a
 * finalize pass. Subclasses override GenerateContent, FinalizeContent and cleanContent, and may
 * clear isvalid to stop recursion below them. DebugGenerate repeats the walk synchronously outside
 * play mode, and CreateProceduralEntity is the shared helper that spawns, places and registers
 * generated objects.
 */
using Sollevik.VoxelGen;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class ProceduralLevelElement : MonoBehaviour, IProceduralLevelElement
{
    public virtual IProceduralLevelElement.LevelElementClassifier Classifier { get { return IProceduralLevelElement.LevelElementClassifier.None; } }
    /// <summary>
    /// Cleared by a subclass during GenerateContent to skip this element's children in both passes;
    /// the finalize pass reads the value left by the generate pass.
    /// </summary>
    protected bool isvalid = true;
    public IEnumerator GenerateLevelElements(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        // The child count is taken before GenerateContent, so entities it parents under this
        // transform are appended past that count and are not walked as child elements.
        var childs = this.transform.childCount;
        yield return GenerateContent(proceduralLevelGenerator);

        if (isvalid)
        {
            for (int i = 0; i < childs; i++)
            {
                var child = this.transform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    var proceduralLevelElement = child.GetComponent<IProceduralLevelElement>();
                    if (proceduralLevelElement != null)
                    {
                        // Yielding the child's enumerator runs the child's whole subtree before
                        // the next sibling starts.
                        yield return proceduralLevelElement.GenerateLevelElements(proceduralLevelGenerator);
                    }
                }
            }
            // One fixed-update wait after all children, taken only when the subtree was generated.
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Same walk as GenerateLevelElements but on FinalizeContent and without the trailing wait; it
    /// is meant to run after the generate pass.
    /// </summary>
    public IEnumerator FinalizeLevelElements(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        var childs = this.transform.childCount;
        yield return FinalizeContent(proceduralLevelGenerator);

        if (isvalid)
        {
            for (int i = 0; i < childs; i++)
            {
                var child = this.transform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    var proceduralLevelElement = child.GetComponent<IProceduralLevelElement>();
                    if (proceduralLevelElement != null)
                    {
                        yield return proceduralLevelElement.FinalizeLevelElements(proceduralLevelGenerator);
                    }
                }
            }
        }
    }

    public string GeneratorMessage()
    {
        return "Generating dimension: " + name;
    }

    /// <summary>
    /// Unlike the generate walk, cleanup reaches every child element whether active or not and
    /// regardless of isvalid.
    /// </summary>
    public void CleanUp()
    {
        cleanContent();
        var childs = this.transform.childCount;
        for (int i = 0; i < childs; i++)
        {
            var proceduralLevelElement = this.transform.GetChild(i).GetComponent<IProceduralLevelElement>();
            if (proceduralLevelElement != null)
            {
                proceduralLevelElement.CleanUp();
            }
        }
    }

    protected virtual IEnumerator GenerateContent(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        yield return new WaitForFixedUpdate();
    }

    protected virtual IEnumerator FinalizeContent(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        yield return new WaitForFixedUpdate();
    }

    protected virtual void cleanContent()
    {
        //Nothing
    }

    /// <summary>
    /// Generates this subtree immediately outside a play-mode coroutine. In play mode
    /// StartCoroutine runs GenerateContent up to its first yield, so an isvalid set before that
    /// yield already applies to the check below; the rest runs later without being awaited. In edit
    /// mode the enumerator is stepped up to 1000 times by hand, so content needing more steps is
    /// cut off, and yielded inner enumerators are returned rather than executed.
    /// </summary>
    public void DebugGenerate(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        cleanContent();

        if (Application.isPlaying)
        {
            StartCoroutine(GenerateContent(proceduralLevelGenerator));
        }
        else
        {
            var Coroutine = GenerateContent(proceduralLevelGenerator);
            for (int i = 0; i < 1000; i++)
            {
                Coroutine.MoveNext();
            }
        }

        if (isvalid)
        {
            var childs = this.transform.childCount;
            for (int i = 0; i < childs; i++)
            {
                var child = this.transform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    var proceduralLevelElement = child.GetComponent<IProceduralLevelElement>();
                    if (proceduralLevelElement != null)
                    {
                        proceduralLevelElement.DebugGenerate(proceduralLevelGenerator);
                    }
                }
            }
        }

        if (Application.isPlaying)
        {
            StartCoroutine(FinalizeContent(proceduralLevelGenerator));
        }
        else
        {
            var Coroutine = FinalizeContent(proceduralLevelGenerator);
            for (int i = 0; i < 1000; i++)
            {
                Coroutine.MoveNext();
            }
        }
    }

    /// <summary>
    /// Position and rotation are set in world space after parenting, so the root does not move the
    /// entity, while scale is local and therefore relative to the root. The layer is copied from
    /// the root, DontSave keeps the spawn out of saved scenes, and each IProceduralLevelObject
    /// found in the clone gets its Generate callback before the entity is added to the generator's
    /// static GeneratedObjects list.
    /// </summary>
    public GameObject CreateProceduralEntity(GameObject prefab, Transform root, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        // instantiate:
        var entity = Instantiate(prefab);
        entity.name = "__ProceduralElement";

        // root:
        entity.transform.SetParent(root);

        // position, rotation:
        entity.transform.position = position;
        entity.transform.rotation = rotation;
        entity.transform.localScale = scale;

        // layer: 
        entity.gameObject.layer = root.gameObject.layer;
        entity.hideFlags = HideFlags.DontSave;

        // Call IProceduralLevelObject callback:
        var procLevelObjects = entity.GetComponentsInChildren<IProceduralLevelObject>();
        foreach (IProceduralLevelObject obj in procLevelObjects)
        {
            obj.Generate();
        }

        // Register generated object:
        ProceduralLevelGenerator.GeneratedObjects.Add(entity);

        return entity.gameObject;
    }
}
