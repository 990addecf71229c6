/*
 * Drives loading of queued content: from one second after Start, each physics step takes the top
 * of UnloadedContent, loads it, and waits while it reports isGenerating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sollevik.Core.SollevikAttributes;

public class ProceduralDatabaseLoader : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(LoadingLoop());
    }

    public IEnumerator LoadingLoop()
    {
        yield return new WaitForSeconds(1);

        while (true)
        {
            if (ProceduralDatabase.UnloadedContent.Count > 0)
            {
                ProceduralContent content = ProceduralDatabase.UnloadedContent.Peek();

                content.LoadProceduralContent(this);

                while (content.isGenerating)
                    yield return new WaitForFixedUpdate();


            }
            yield return new WaitForFixedUpdate();
        }
    }
}
