/*
 * Swaps one renderer of produced content for a fracturable version. The renderer at Index is
 * hidden, and its mesh, its material and InsideMaterial are handed to FractureControl. When
 * InsideMaterial is unset, the renderer's own material is used instead. An Index out of range
 * leaves the content untouched.
 */
using UnityEngine;
using Sollevik.Core.SollevikAttributes;
public class ProceduralContentModifier_Fracturing : ProceduralContentModifier
{
    public FractureController FractureControl;
    public int Index;
    public Material InsideMaterial;
    public override void ModifyProceduralResult(ProceduralContent proceduralContent, MeshRenderer[] renderers, ProceduralContentRoot root)
    {
        if ( renderers.Length <= Index)
            return;

        renderers[Index].enabled = false;
        Material insidemat = InsideMaterial;
        if (!insidemat)
            insidemat = renderers[Index].sharedMaterial;

        FractureControl.transform.localScale = renderers[Index].transform.localScale;
        FractureControl.transform.localPosition = Vector3.zero;
        FractureControl.SetMeshInformation(renderers[Index].GetComponent<MeshFilter>().sharedMesh, renderers[Index].sharedMaterial, insidemat);
        FractureControl.Activate();
    }
}
