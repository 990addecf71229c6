/*
 * Editor-only hook: queues and loads each listed content, but no generation coroutine starts
 * outside play mode, so only already stored meshes appear.
 */
using System.Collections.Generic;
using UnityEngine;
using Sollevik.Core.SollevikAttributes;

public class ProceduralLevelObject_ProceduralContent : MonoBehaviour, IProceduralLevelObject
{
    public List<ProceduralContent> Content;

    public void Generate()
    {
        if (Application.isPlaying)
            return;

        for (int n = 0; n < Content.Count; n++)
        {
            ProceduralDatabase.UnloadedContent.Push(Content[n]);
            Content[n].LoadProceduralContent(this);
        }
    }
}
