/*
 * Holds the gemstone item templates for each shape, each list indexed by element, and loads itself
 * on demand from Resources.
 */
using System.Collections.Generic;
using UnityEngine;

public class HODLGemstoneTemplates : ScriptableObject
{
    private static HODLGemstoneTemplates instance;

    public List<HODLGemstone> Gemstones_Round;
    public List<HODLGemstone> Gemstones_Princess;
    public List<HODLGemstone> Gemstones_Trillon;

    public static HODLGemstoneTemplates Instance
    {
        get
        {
            if (instance == null)
            {
                // Loaded on first access from a Resources asset named "HODLGemstoneTemplates". If
                // the asset is missing, null is returned and the load is tried again on the next
                // access.
                instance = Resources.Load<HODLGemstoneTemplates>("HODLGemstoneTemplates");
            }
            return instance;
        }
    }


}
