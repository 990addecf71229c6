/*
 * Rebuilds, under this object, a grid of procedural gemstones covering five carats, five clarities
 * and five cuts, 125 in total. Old children are destroyed first. Each gem is made by cloning a
 * reference item and a reference model and attaching the item to the model.
 */
using Sollevik.AdvancedGemShader.Inclusion;
using System.Collections.Generic;
using UnityEngine;

public class HODLGemstonePallete : MonoBehaviour
{
    public List<HODLGemstoneObject> ProceduralGemstones;
    public HODLGemstoneObject ProceduralGemstoneReference;
    public HODLGemstone ReferenceGemstone;

    public void CreatePallette()
    {

        var dictionary =  HODLGemstoneObject.ProceduralGemstoneLibrary;
        dictionary.Clear();
        int colors = 5;
        int sizes = 5;
        int inclusions = 5;

        // DestroyImmediate is used so this can run outside play mode, where Destroy is not
        // allowed.
        var toBeDeleted = GetComponentsInChildren<HODLGemstoneObject>();
        foreach (var gemstone in toBeDeleted)
        {
            GameObject.DestroyImmediate(gemstone.gameObject);
        }

        for (int c = 0; c < inclusions; c++)
        {
            for (int i = 0; i < colors; i++)
            {
                for (int s = 0; s < sizes; s++)
                {
                    var gemItem = GameObject.Instantiate(ReferenceGemstone);
                    // The outer index sets carat, the middle sets clarity and the inner sets cut;
                    // all three assume at least five enum values.
                    gemItem.Carat = (HODLGemstoneCarat)c;
                    gemItem.Clarity = (HODLGemstoneClarity)i;
                    gemItem.Cut = (HODLGemstoneCut)s;
                    // The reference model must carry a HODLGemstoneAbility, or GetComponent
                    // returns null and Attached fails.
                    var gemObj = GameObject.Instantiate(ProceduralGemstoneReference.gameObject, transform).GetComponent<HODLGemstoneAbility>();
                    gemObj.Attached(gemItem);
                    gemObj.transform.localRotation = Quaternion.Euler(90, 0, 0);
                }
            }
        }
    }
}
