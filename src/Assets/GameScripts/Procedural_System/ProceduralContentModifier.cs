using UnityEngine;
using Sollevik.Core.SollevikAttributes;

/// <summary>
/// Base hook run by ApplyCustomisation after the material overrides, on the renderers under root.
/// </summary>
public class ProceduralContentModifier : MonoBehaviour
{
    //Modifies the given procedural content depending on each implementations needs
    public virtual void ModifyProceduralResult(ProceduralContent proceduralContent, MeshRenderer[] renderers, ProceduralContentRoot root)
    {

    }
}
