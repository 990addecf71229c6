/*
 * Serialized data for the material engine. Tag assets supply the strings that key the engine's
 * dictionary, and database assets list the selectable materials. Target entries name a shared
 * material plus the tag drawn for each of its layers.
 */
using System;
using System.Collections.Generic;
using Adobe.Substance;
using UnityEngine;

[Serializable]
public class MaterialContainer
{
    public string Name;
    public MaterialTag[] Tags;
    public Material[] Materials;
}

public class MaterialLibrary : ScriptableObject
{
    public List<MaterialContainer> MaterialContainers;
}

public class MaterialDatabaseEntry : ScriptableObject
{
    [Serializable]
    public class MaterialEntry
    {
        public List<string> AdditionalTags;
        public Material TargetMaterial;
        public SubstanceMaterialEntry SubstanceMaterial;
        /// <summary>
        /// Not serialized, so it starts null in each session. The engine fills it with generated
        /// Substance output and clears it on rebuild.
        /// </summary>
        [NonSerialized]
        public SubstanceGenerationResult SubstanceResult;
    }
    
    public List<MaterialEntry> MaterialEntries;
}

public class MaterialTag : ScriptableObject
{
    /// <summary>
    /// Compared as a plain string, so two MaterialTag assets with the same Tag share one dictionary
    /// list.
    /// </summary>
    public string Tag = ""; // used for engine
}

[Serializable]
public class StandardMaterialEntry
{
    public Material ReferenceMaterial;
    public MaterialTag MaterialTag_0;
}

[Serializable]
public class MaterialEntry
{
    /// <summary>
    /// MaterialTag_0 to MaterialTag_3 feed layer slots 0 to 3 and must be assigned; BaseMaterialTag
    /// may be null.
    /// </summary>
    public Material ReferenceMaterial;
    public MaterialTag MaterialTag_0;
    public MaterialTag MaterialTag_1;
    public MaterialTag MaterialTag_2;
    public MaterialTag MaterialTag_3;
    public MaterialTag BaseMaterialTag;
}

[Serializable]
public class MaterialEntry_Enhanced
{
    public Material ReferenceMaterial;
    public MaterialTag MaterialTag_0;
    public MaterialTag MaterialTag_1;
    public MaterialTag MaterialTag_2;
    public MaterialTag MaterialTag_3;
    public MaterialTag MaterialTag_4;
    public MaterialTag MaterialTag_5;
    public MaterialTag MaterialTag_6;
    public MaterialTag MaterialTag_7;
    public MaterialTag BaseMaterialTag;

    /// <summary>
    /// These four gradients feed colour layers 9 to 12 in order.
    /// </summary>
    public Gradient ColorEntry_8;
    public Gradient ColorEntry_9;
    public Gradient ColorEntry_10;
    public Gradient ColorEntry_11;
    
    [Space]
    public bool UseEmission = false;
    public Gradient EmissionEntry_8;
    public Gradient EmissionEntry_9;
    public Gradient EmissionEntry_10;
    public Gradient EmissionEntry_11;
}
