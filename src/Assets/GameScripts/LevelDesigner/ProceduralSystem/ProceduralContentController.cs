/*
 * On Start, queues every ProceduralContent below this object for loading, inactive ones included.
 */
using UnityEngine;
using Sollevik.Core.SollevikAttributes;

public class ProceduralContentController : MonoBehaviour
{
   private void Start()
    {
        ProceduralContent[] contents = this.GetComponentsInChildren<ProceduralContent>(true);
        for (int n = 0; n < contents.Length; n++)
            ProceduralDatabase.UnloadedContent.Push(contents[n]);
    }
}
