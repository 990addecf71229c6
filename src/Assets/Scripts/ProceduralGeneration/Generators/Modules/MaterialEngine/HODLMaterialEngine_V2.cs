/*
 * Fills shared Material objects with randomly drawn texture sets, colours and emission colours
 * during procedural level generation. BuildDictionary first groups the MaterialEntry items of each
 * database definition under its tag strings, filtered by that definition's white and black lists.
 * BuildMaterials then draws one entry per tag for every target slot and hands it to an assign
 * method. Each assign method prefers the Substance output, which it generates once and caches on
 * the entry. Otherwise it copies the textures of the entry's TargetMaterial, using placeholder
 * textures for any that are absent. The dictionary and those caches persist until CleanUp clears
 * the dictionary.
 */
using System;
using System.Collections.Generic;
using Adobe.Substance;
using Adobe.Substance.Input;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Runs as a level element of ProceduralLevelGenerator. BuildMaterials is reached through
/// GenerateLevelElements or DebugGenerate, and a key combination in Update rebuilds at runtime.
/// </summary>
public class HODLMaterialEngine_V2 : MonoBehaviour, IProceduralLevelElement
{
    /// <summary>
    /// Maps a MaterialTag.Tag string to every entry allowed under it. Several definitions sharing a
    /// tag merge into one list, and one entry can sit under several tags. Once it holds any key it
    /// is not rebuilt until CleanUp empties it.
    /// </summary>
    public Dictionary<string, List<MaterialDatabaseEntry.MaterialEntry>> MaterialDictionary = new Dictionary<string, List<MaterialDatabaseEntry.MaterialEntry>>(); 
    
    /// <summary>
    /// Written when the source material has no texture for a property: white for occlusion and
    /// albedo, black for emission, the height default for parallax and the normal default for bump
    /// maps. The metallic map is white or black depending on the _Metallic value.
    /// </summary>
    [Header("NULL Placeholders")]
    public Texture2D WhiteDefaultTexture;
    public Texture2D BlackDefaultTexture;
    public Texture2D NormalDefaultTexture;
    public Texture2D HeightDefaultTexture;
    
    /// <summary>
    /// Groups one MaterialDatabaseEntry under a set of tags, filtered against each entry's
    /// AdditionalTags in BuildDictionary. WhiteList is read for every entry and must be assigned;
    /// BlackList is read only for entries that have additional tags.
    /// </summary>
    [Serializable]
    public class MaterialDatabaseEntryDefinition
    {
        public MaterialTag[] Identifiers;
        public MaterialDatabaseEntry Entry;
        public List<string> WhiteList;
        public List<string> BlackList;
    }
    
    public MaterialDatabaseEntryDefinition[] DatabaseDefinitions;
    
    /// <summary>
    /// Three kinds of targets, each array may be null. StandardMaterialEntries set the standard
    /// texture properties, and MaterialEntries fill layers 0 to 3 plus a base layer.
    /// EnhanceMaterialEntries fill layers 0 to 7, a base layer, four colour layers and four
    /// emission layers.
    /// </summary>
    public StandardMaterialEntry[] StandardMaterialEntries;
    public MaterialEntry[] MaterialEntries;
    public MaterialEntry_Enhanced[] EnhanceMaterialEntries;

    /// <summary>
    /// Counts GenerateTexture calls made by assignProceduralStandardMaterial and
    /// assignProceduralMaterial since the last full rebuild of the dictionary.
    /// </summary>
    private int generatedSubstanceTextures;

    /// <summary>
    /// An entry is kept when none of its AdditionalTags is black-listed and, if WhiteList is
    /// non-empty, at least one of them is white-listed. Example with WhiteList {stone} and
    /// BlackList {wet}: tags {stone} are kept, while {stone, wet} and {} are dropped. With an empty
    /// WhiteList, {} is kept.
    /// </summary>
    public void BuildDictionary()
    {
        // This early exit keeps cached SubstanceResult values across repeated BuildMaterials
        // calls. A real rebuild, which also resets those caches and the counter, needs CleanUp
        // first.
        if (MaterialDictionary.Count > 0)
            return;
        
        MaterialDictionary.Clear();
        generatedSubstanceTextures = 0;
        
        for (int databaseIndex = 0; databaseIndex < DatabaseDefinitions.Length; databaseIndex++)
        {
            MaterialDatabaseEntryDefinition GenericMaterialEntryDefinition = DatabaseDefinitions[databaseIndex];
            
            // check if the tags have already been assigned
            foreach (MaterialTag tag in GenericMaterialEntryDefinition.Identifiers)
            {
                // The list is created even when no entry passes the filter, so BuildMaterials
                // finds the tag with an empty list and skips it through its Count check.
                if (!MaterialDictionary.ContainsKey(tag.Tag))
                {
                    MaterialDictionary[tag.Tag] = new List<MaterialDatabaseEntry.MaterialEntry>();
                }
            }

            foreach (MaterialDatabaseEntry.MaterialEntry genericMaterialEntry in GenericMaterialEntryDefinition.Entry.MaterialEntries)
            {
                bool whitelisted = true;

                // An entry without additional tags can never match a non-empty WhiteList, so it is
                // excluded up front.
                if (genericMaterialEntry.AdditionalTags.Count == 0 && GenericMaterialEntryDefinition.WhiteList.Count > 0)
                    whitelisted = false;

                // Drops any cached Substance output so the entry is generated again when first
                // drawn. This runs before filtering, so entries that are filtered out are reset
                // too.
                if (genericMaterialEntry.SubstanceMaterial)
                {
                    genericMaterialEntry.SubstanceResult = null;
                }

                bool hasWhiteListed = false;
                bool hasBlackListed = false;
                
                // For each tag the white check runs before the black check. The loop stops at the
                // first black-listed tag, since one is enough to exclude the entry.
                foreach (string additionalTag in genericMaterialEntry.AdditionalTags)
                {
                    if (GenericMaterialEntryDefinition.WhiteList.Contains(additionalTag))
                    {
                        hasWhiteListed = true;
                    }
                    
                    if (GenericMaterialEntryDefinition.BlackList.Contains(additionalTag))
                    {
                        hasBlackListed = true;
                        break;
                    }
                }

                if (GenericMaterialEntryDefinition.WhiteList.Count > 0 && !hasWhiteListed)
                    whitelisted = false;
                
                if (hasBlackListed)
                    whitelisted = false; 
                
                // if we arent blacklist
                if (whitelisted)
                {
                    foreach (MaterialTag tag in GenericMaterialEntryDefinition.Identifiers)
                    {
                        // MaterialEntry has no equality override, so Contains compares references.
                        // The same entry reached twice, through a duplicate listing or two
                        // definitions sharing a tag, is stored once per tag.
                        if (!MaterialDictionary[tag.Tag].Contains(genericMaterialEntry))
                        {
                            MaterialDictionary[tag.Tag].Add(genericMaterialEntry);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws one entry per tag with Random.Range(0, Count), whose integer upper bound is exclusive,
    /// so for a list of 3 the index is 0, 1 or 2. Tags absent from the dictionary, or with empty
    /// lists, leave that property as it was. Draws consume UnityEngine.Random's shared state in a
    /// fixed order, so a given seed repeats the picks only while the arrays and lists stay the
    /// same.
    /// </summary>
    public void BuildMaterials()
    {
        BuildDictionary();
        
        // generate the materials
        if (StandardMaterialEntries != null)
        {
            foreach (StandardMaterialEntry standardMaterialEntry in StandardMaterialEntries)
            {
                // MaterialTag_0 is dereferenced without a null check, so every target needs it
                // assigned. The same holds for the numbered tags below; only BaseMaterialTag may
                // be left empty.
                if (MaterialDictionary.TryGetValue(standardMaterialEntry.MaterialTag_0.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry0))
                {
                    if (entry0.Count > 0)
                        assignStandardMaterial(entry0[Random.Range(0, entry0.Count)], standardMaterialEntry.ReferenceMaterial);
                }
            }
        }
        
        if (MaterialEntries != null)
        {
            // Each slot index passed to assignMaterial becomes the numeric suffix of the layer
            // properties, so slot 1 writes _DiffuseMap1, _BumpMap1 and so on.
            foreach (MaterialEntry materialEntry in MaterialEntries)
            {
                if (MaterialDictionary.TryGetValue(materialEntry.MaterialTag_0.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry_0))
                {
                    if (entry_0.Count > 0)
                        assignMaterial(entry_0[Random.Range(0, entry_0.Count)], materialEntry.ReferenceMaterial, 0);
                }
                if (MaterialDictionary.TryGetValue(materialEntry.MaterialTag_1.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry_1))
                {
                    if (entry_1.Count > 0)
                        assignMaterial(entry_1[Random.Range(0, entry_1.Count)], materialEntry.ReferenceMaterial, 1);
                }
                if (MaterialDictionary.TryGetValue(materialEntry.MaterialTag_2.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry_2))
                {
                    if (entry_2.Count > 0)
                        assignMaterial(entry_2[Random.Range(0, entry_2.Count)], materialEntry.ReferenceMaterial, 2);
                }
                if (MaterialDictionary.TryGetValue(materialEntry.MaterialTag_3.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry_3))
                {
                    if (entry_3.Count > 0)
                        assignMaterial(entry_3[Random.Range(0, entry_3.Count)], materialEntry.ReferenceMaterial, 3);
                }
                // The base layer writes its own _Base properties, so its order relative to the
                // numbered slots does not matter.
                if (materialEntry.BaseMaterialTag != null)
                {
                    if (MaterialDictionary.TryGetValue(materialEntry.BaseMaterialTag.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry))
                    {
                        if (entry.Count > 0)
                            assignBaseMaterial(entry[Random.Range(0, entry.Count)], materialEntry.ReferenceMaterial);
                    }
                }
            }
        }
        if (EnhanceMaterialEntries != null)
        {
            // Same pattern as MaterialEntries, with eight layer slots numbered 0 to 7.
            foreach (MaterialEntry_Enhanced enhancedMaterialEntry in EnhanceMaterialEntries)
            {
                if (MaterialDictionary.TryGetValue(enhancedMaterialEntry.MaterialTag_0.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry_0))
                {
                    if (entry_0.Count > 0)
                        assignMaterial(entry_0[Random.Range(0, entry_0.Count)], enhancedMaterialEntry.ReferenceMaterial, 0);
                }
                if (MaterialDictionary.TryGetValue(enhancedMaterialEntry.MaterialTag_1.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry_1))
                {
                    if (entry_1.Count > 0)
                        assignMaterial(entry_1[Random.Range(0, entry_1.Count)], enhancedMaterialEntry.ReferenceMaterial, 1);
                }
                if (MaterialDictionary.TryGetValue(enhancedMaterialEntry.MaterialTag_2.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry_2))
                {
                    if (entry_2.Count > 0)
                        assignMaterial(entry_2[Random.Range(0, entry_2.Count)], enhancedMaterialEntry.ReferenceMaterial, 2);
                }
                if (MaterialDictionary.TryGetValue(enhancedMaterialEntry.MaterialTag_3.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry_3))
                {
                    if (entry_3.Count > 0)
                        assignMaterial(entry_3[Random.Range(0, entry_3.Count)], enhancedMaterialEntry.ReferenceMaterial, 3);
                }
                if (MaterialDictionary.TryGetValue(enhancedMaterialEntry.MaterialTag_4.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry_4))
                {
                    if (entry_4.Count > 0)
                        assignMaterial(entry_4[Random.Range(0, entry_4.Count)], enhancedMaterialEntry.ReferenceMaterial, 4);
                }
                if (MaterialDictionary.TryGetValue(enhancedMaterialEntry.MaterialTag_5.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry_5))
                {
                    if (entry_5.Count > 0)
                        assignMaterial(entry_5[Random.Range(0, entry_5.Count)], enhancedMaterialEntry.ReferenceMaterial, 5);
                }
                if (MaterialDictionary.TryGetValue(enhancedMaterialEntry.MaterialTag_6.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry_6))
                {
                    if (entry_6.Count > 0)
                        assignMaterial(entry_6[Random.Range(0, entry_6.Count)], enhancedMaterialEntry.ReferenceMaterial, 6);
                }
                if (MaterialDictionary.TryGetValue(enhancedMaterialEntry.MaterialTag_7.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry_7))
                {
                    if (entry_7.Count > 0)
                        assignMaterial(entry_7[Random.Range(0, entry_7.Count)], enhancedMaterialEntry.ReferenceMaterial, 7);
                }
                if (enhancedMaterialEntry.BaseMaterialTag != null)
                {
                    if (MaterialDictionary.TryGetValue(enhancedMaterialEntry.BaseMaterialTag.Tag, out List<MaterialDatabaseEntry.MaterialEntry> entry))
                    {
                        if (entry.Count > 0)
                            assignBaseMaterial(entry[Random.Range(0, entry.Count)], enhancedMaterialEntry.ReferenceMaterial);
                    }
                }
                
                // Assign Colors:
                if (enhancedMaterialEntry.ColorEntry_8 != null)
                {
                    // Each gradient is sampled at a random point in [0, 1]. ColorEntry_8 to
                    // ColorEntry_11 write layers 9 to 12, one above their field suffix, so
                    // ColorEntry_8 goes to _Color_Layer_9.
                    assignColor(
                        enhancedMaterialEntry.ColorEntry_8.Evaluate(Random.value), enhancedMaterialEntry.ReferenceMaterial, 9);
                }
                if (enhancedMaterialEntry.ColorEntry_9 != null)
                {
                    assignColor(
                        enhancedMaterialEntry.ColorEntry_9.Evaluate(Random.value), enhancedMaterialEntry.ReferenceMaterial, 10);
                }
                if (enhancedMaterialEntry.ColorEntry_10 != null)
                {
                    assignColor(
                        enhancedMaterialEntry.ColorEntry_10.Evaluate(Random.value), enhancedMaterialEntry.ReferenceMaterial, 11);
                }
                if (enhancedMaterialEntry.ColorEntry_11 != null)
                {
                    assignColor(
                        enhancedMaterialEntry.ColorEntry_11.Evaluate(Random.value), enhancedMaterialEntry.ReferenceMaterial, 12);
                }
                
                // Emission setup
                if (enhancedMaterialEntry.UseEmission)
                {
                    // With emission on, only the gradients that are set overwrite their layer. A
                    // null gradient leaves that layer's earlier emission colour in place.
                    if (enhancedMaterialEntry.EmissionEntry_8 != null)
                    {
                        assignEmissionColor(
                            enhancedMaterialEntry.EmissionEntry_8.Evaluate(Random.value), enhancedMaterialEntry.ReferenceMaterial, 9);
                    }
                    if (enhancedMaterialEntry.EmissionEntry_9 != null)
                    {
                        assignEmissionColor(
                            enhancedMaterialEntry.EmissionEntry_9.Evaluate(Random.value), enhancedMaterialEntry.ReferenceMaterial, 10);
                    }
                    if (enhancedMaterialEntry.EmissionEntry_10 != null)
                    {
                        assignEmissionColor(
                            enhancedMaterialEntry.EmissionEntry_10.Evaluate(Random.value), enhancedMaterialEntry.ReferenceMaterial, 11);
                    }
                    if (enhancedMaterialEntry.EmissionEntry_11 != null)
                    {
                        assignEmissionColor(
                            enhancedMaterialEntry.EmissionEntry_11.Evaluate(Random.value), enhancedMaterialEntry.ReferenceMaterial, 12);
                    }
                } 
                else
                {
                    // With emission off, all four layers are overwritten with black, so no colour
                    // from an earlier run with emission on remains.
                    assignEmissionColor(
                        Color.black, enhancedMaterialEntry.ReferenceMaterial, 9);
                    assignEmissionColor(
                        Color.black, enhancedMaterialEntry.ReferenceMaterial, 10);
                    assignEmissionColor(
                        Color.black, enhancedMaterialEntry.ReferenceMaterial, 11);
                    assignEmissionColor(
                        Color.black, enhancedMaterialEntry.ReferenceMaterial, 12);
                }
            }    
        }
    }
    
    /// <summary>
    /// Writes one entry's textures into the standard texture properties of the shared
    /// targetMaterial, so every renderer using it sees the change. The Substance path is tried
    /// first; if it reports no valid texture, the method falls back to the entry's TargetMaterial.
    /// </summary>
    void assignStandardMaterial(MaterialDatabaseEntry.MaterialEntry referenceMaterial, Material targetMaterial)
    {
        if (referenceMaterial.SubstanceMaterial != null)
        {
            if (assignProceduralStandardMaterial(referenceMaterial, targetMaterial))
                return;
        }
        
        // TargetMaterial may be null. Then extracttexture returns null for every property and
        // extractfloat returns 1.0, so every map becomes a placeholder and the metallic map is
        // white.
        Material targetMat = referenceMaterial.TargetMaterial;
        Texture2D occlusionMap = extracttexture(targetMat, "_OcclusionMap");
        Texture2D mainTex = extracttexture(targetMat, "_MainTex");
        Texture2D emissionMap = extracttexture(targetMat, "_EmissionMap");
        Texture2D parallaxMap = extracttexture(targetMat, "_ParallaxMap");
        Texture2D metallicGlossMap = extracttexture(targetMat, "_MetallicGlossMap");
        Texture2D bumpMap = extracttexture(targetMat, "_BumpMap");
        
        // Assign placeholder textures
        if (occlusionMap == null)
            occlusionMap = WhiteDefaultTexture;
        if (mainTex == null)
            mainTex = WhiteDefaultTexture;
        if (emissionMap == null)
            emissionMap = BlackDefaultTexture;
        if (parallaxMap == null)
            parallaxMap = HeightDefaultTexture;
        
        if (metallicGlossMap == null)
        {
            // Chooses a flat metallic map from the scalar: _Metallic 0.8 gives white and 0.3 gives
            // black. A missing property reads as 1.0 and so gives white.
            float metallic = extractfloat(targetMat, "_Metallic");
             
            if (metallic > 0.5f)
                metallicGlossMap = WhiteDefaultTexture;
            else
                metallicGlossMap = BlackDefaultTexture;
        }
        if (bumpMap == null)
            bumpMap = NormalDefaultTexture;
        
        
        targetMaterial.SetTexture("_OcclusionMap", occlusionMap);
        targetMaterial.SetTexture("_MainTex", mainTex);
        targetMaterial.SetTexture("_EmissionMap", emissionMap);
        targetMaterial.SetTexture("_ParallaxMap", parallaxMap);
        targetMaterial.SetTexture("_MetallicGlossMap", metallicGlossMap);
        targetMaterial.SetTexture("_BumpMap", bumpMap);
    }
    
    /// <summary>
    /// Generates the Substance textures on first use and caches them on the entry, so later draws
    /// of that entry reuse them. The texture name includes the entry's hash code. Returns false
    /// when nothing valid was produced, letting the caller fall back. The cache is kept even then,
    /// so the entry is not generated again until the cache is reset.
    /// </summary>
    bool assignProceduralStandardMaterial(MaterialDatabaseEntry.MaterialEntry referenceMaterial, Material targetMaterial)
    {
        if (referenceMaterial.SubstanceResult == null)
        {
            referenceMaterial.SubstanceResult = referenceMaterial.SubstanceMaterial.GenerateTexture( null, "HODLMaterialEngine_V2_" + referenceMaterial.GetHashCode());
            generatedSubstanceTextures++;
        }

        if (!referenceMaterial.SubstanceResult.HasAnyValidTexture)
            return false;
        
        // Individual render textures are written as they are, without the placeholder substitution
        // used in the fallback path.
        RenderTexture occlusionMap = referenceMaterial.SubstanceResult.targetRenderTexture_AO;
        RenderTexture mainTex = referenceMaterial.SubstanceResult.targetRenderTexture_MainTex;
        RenderTexture emissionMap = referenceMaterial.SubstanceResult.targetRenderTexture_Emission;
        RenderTexture parallaxMap = referenceMaterial.SubstanceResult.targetRenderTexture_Height;
        RenderTexture metallicGlossMap = referenceMaterial.SubstanceResult.targetRenderTexture_Metallic;
        RenderTexture bumpMap = referenceMaterial.SubstanceResult.targetRenderTexture_NormalMap;

        targetMaterial.SetTexture("_OcclusionMap", occlusionMap);
        targetMaterial.SetTexture("_MainTex", mainTex);
        targetMaterial.SetTexture("_EmissionMap", emissionMap);
        targetMaterial.SetTexture("_ParallaxMap", parallaxMap);
        targetMaterial.SetTexture("_MetallicGlossMap", metallicGlossMap);
        targetMaterial.SetTexture("_BumpMap", bumpMap);

        return true;
    }
    
    /// <summary>
    /// Same scheme as assignStandardMaterial, but it writes slot-suffixed layer properties. The
    /// source _MainTex goes to _DiffuseMap plus the slot, so slot 3 gives _DiffuseMap3.
    /// </summary>
    void assignMaterial(MaterialDatabaseEntry.MaterialEntry referenceMaterial, Material targetMaterial, int slot)
    {
        if (referenceMaterial.SubstanceMaterial != null)
        {
            if (assignProceduralMaterial(referenceMaterial, targetMaterial, slot))
                return;
        }
        
        Material targetMat = referenceMaterial.TargetMaterial;
        Texture2D occlusionMap = extracttexture(targetMat, "_OcclusionMap");
        Texture2D mainTex = extracttexture(targetMat, "_MainTex");
        Texture2D emissionMap = extracttexture(targetMat, "_EmissionMap");
        Texture2D parallaxMap = extracttexture(targetMat, "_ParallaxMap");
        Texture2D metallicGlossMap = extracttexture(targetMat, "_MetallicGlossMap");
        Texture2D bumpMap = extracttexture(targetMat, "_BumpMap");
        
        // Assign placeholder textures
        if (occlusionMap == null)
            occlusionMap = WhiteDefaultTexture;
        if (mainTex == null)
            mainTex = WhiteDefaultTexture;
        if (emissionMap == null)
            emissionMap = BlackDefaultTexture;
        if (parallaxMap == null)
            parallaxMap = HeightDefaultTexture;
        
        if (metallicGlossMap == null)
        {
            float metallic = extractfloat(targetMat, "_Metallic");
             
            if (metallic > 0.5f)
                metallicGlossMap = WhiteDefaultTexture;
            else
                metallicGlossMap = BlackDefaultTexture;
        }
        if (bumpMap == null)
            bumpMap = NormalDefaultTexture;
        
        
        targetMaterial.SetTexture("_OcclusionMap" + slot.ToString(), occlusionMap);
        targetMaterial.SetTexture("_DiffuseMap" + slot.ToString(), mainTex);
        targetMaterial.SetTexture("_EmissionMap" + slot.ToString(), emissionMap);
        targetMaterial.SetTexture("_ParallaxMap" + slot.ToString(), parallaxMap);
        targetMaterial.SetTexture("_MetallicGlossMap" + slot.ToString(), metallicGlossMap);
        targetMaterial.SetTexture("_BumpMap" + slot.ToString(), bumpMap);
    }
    
    /// <summary>
    /// Shares the per-entry cache with the other procedural methods, so an entry drawn for several
    /// slots or targets is generated once per reset.
    /// </summary>
    bool assignProceduralMaterial(MaterialDatabaseEntry.MaterialEntry referenceMaterial, Material targetMaterial, int slot)
    {
        if (referenceMaterial.SubstanceResult == null)
        {
            referenceMaterial.SubstanceResult = referenceMaterial.SubstanceMaterial.GenerateTexture( null, "HODLMaterialEngine_V2_" + referenceMaterial.GetHashCode());
            generatedSubstanceTextures++;
        }

        if (!referenceMaterial.SubstanceResult.HasAnyValidTexture)
            return false;
        
        RenderTexture occlusionMap = referenceMaterial.SubstanceResult.targetRenderTexture_AO;
        RenderTexture mainTex = referenceMaterial.SubstanceResult.targetRenderTexture_MainTex;
        RenderTexture emissionMap = referenceMaterial.SubstanceResult.targetRenderTexture_Emission;
        RenderTexture parallaxMap = referenceMaterial.SubstanceResult.targetRenderTexture_Height;
        RenderTexture metallicGlossMap = referenceMaterial.SubstanceResult.targetRenderTexture_Metallic;
        RenderTexture bumpMap = referenceMaterial.SubstanceResult.targetRenderTexture_NormalMap;

        targetMaterial.SetTexture("_OcclusionMap" + slot.ToString(), occlusionMap);
        targetMaterial.SetTexture("_DiffuseMap" + slot.ToString(), mainTex);
        targetMaterial.SetTexture("_EmissionMap" + slot.ToString(), emissionMap);
        targetMaterial.SetTexture("_ParallaxMap" + slot.ToString(), parallaxMap);
        targetMaterial.SetTexture("_MetallicGlossMap" + slot.ToString(), metallicGlossMap);
        targetMaterial.SetTexture("_BumpMap" + slot.ToString(), bumpMap);

        return true;
    }
    
    /// <summary>
    /// Sets one layer tint; slot 10 writes _Color_Layer_10.
    /// </summary>
    void assignColor(Color color, Material targetMaterial, int slot)
    {
        targetMaterial.SetColor("_Color_Layer_" + slot.ToString(), color);
    }
    
    /// <summary>
    /// Same naming as assignColor, using the _Emission_Layer_ prefix.
    /// </summary>
    void assignEmissionColor(Color color, Material targetMaterial, int slot)
    {
        targetMaterial.SetColor("_Emission_Layer_" + slot.ToString(), color);
    }
    
    /// <summary>
    /// Same fallback scheme, writing the _Base-prefixed properties of the base layer.
    /// </summary>
    void assignBaseMaterial(MaterialDatabaseEntry.MaterialEntry referenceMaterial, Material targetMaterial)
    {
        if (referenceMaterial.SubstanceMaterial != null)
        {
            if (assignProceduralBaseMaterial(referenceMaterial, targetMaterial))
                return;
        }
        
        Material targetMat = referenceMaterial.TargetMaterial;
        Texture2D occlusionMap = extracttexture(targetMat, "_OcclusionMap");
        Texture2D mainTex = extracttexture(targetMat, "_MainTex");
        Texture2D emissionMap = extracttexture(targetMat, "_EmissionMap");
        Texture2D parallaxMap = extracttexture(targetMat, "_ParallaxMap");
        Texture2D metallicGlossMap = extracttexture(targetMat, "_MetallicGlossMap");
        Texture2D bumpMap = extracttexture(targetMat, "_BumpMap");
        
        // Assign placeholder textures
        if (occlusionMap == null)
            occlusionMap = WhiteDefaultTexture;
        if (mainTex == null)
            mainTex = WhiteDefaultTexture;
        if (emissionMap == null)
            emissionMap = BlackDefaultTexture;
        if (parallaxMap == null)
            parallaxMap = HeightDefaultTexture;
        
        if (metallicGlossMap == null)
        {
            float metallic = extractfloat(targetMat, "_Metallic");
             
            if (metallic > 0.5f)
                metallicGlossMap = WhiteDefaultTexture;
            else
                metallicGlossMap = BlackDefaultTexture;
        }
        if (bumpMap == null)
            bumpMap = NormalDefaultTexture;
        
        
        targetMaterial.SetTexture("_BaseOcclusionMap", occlusionMap);
        targetMaterial.SetTexture("_BaseDiffuseMap", mainTex);
        targetMaterial.SetTexture("_BaseEmissionMap", emissionMap);
        targetMaterial.SetTexture("_BaseParallaxMap", parallaxMap);
        targetMaterial.SetTexture("_BaseMetallicGlossMap", metallicGlossMap);
        targetMaterial.SetTexture("_BaseBumpMap", bumpMap);
    }
    
    /// <summary>
    /// Fills and reuses the same per-entry cache as the other procedural methods, but does not add
    /// to generatedSubstanceTextures.
    /// </summary>
    bool assignProceduralBaseMaterial(MaterialDatabaseEntry.MaterialEntry referenceMaterial, Material targetMaterial)
    {
        if (referenceMaterial.SubstanceResult == null)
        {
            referenceMaterial.SubstanceResult = referenceMaterial.SubstanceMaterial.GenerateTexture( null, "HODLMaterialEngine_V2_" + referenceMaterial.GetHashCode());
        }
        
        if (!referenceMaterial.SubstanceResult.HasAnyValidTexture)
            return false;
        
        RenderTexture occlusionMap = referenceMaterial.SubstanceResult.targetRenderTexture_AO;
        RenderTexture mainTex = referenceMaterial.SubstanceResult.targetRenderTexture_MainTex;
        RenderTexture emissionMap = referenceMaterial.SubstanceResult.targetRenderTexture_Emission;
        RenderTexture parallaxMap = referenceMaterial.SubstanceResult.targetRenderTexture_Height;
        RenderTexture metallicGlossMap = referenceMaterial.SubstanceResult.targetRenderTexture_Metallic;
        RenderTexture bumpMap = referenceMaterial.SubstanceResult.targetRenderTexture_NormalMap;

        
        targetMaterial.SetTexture("_BaseOcclusionMap", occlusionMap);
        targetMaterial.SetTexture("_BaseDiffuseMap", mainTex);
        targetMaterial.SetTexture("_BaseEmissionMap", emissionMap);
        targetMaterial.SetTexture("_BaseParallaxMap", parallaxMap);
        targetMaterial.SetTexture("_BaseMetallicGlossMap", metallicGlossMap);
        targetMaterial.SetTexture("_BaseBumpMap", bumpMap);

        return true;
    }

    
    #region Tools

    /// <summary>
    /// Returns null when the material is absent, lacks the property or has no texture there, which
    /// makes the caller use a placeholder. The explicit cast throws InvalidCastException if the
    /// assigned texture is not a Texture2D, such as a RenderTexture.
    /// </summary>
    Texture2D extracttexture(Material target, string PropertyName)
    {
        if (target == null)
            return null; 

        if (target.HasProperty(PropertyName))
        {
            if (target.GetTexture(PropertyName) != null)
            {
				return (Texture2D)target.GetTexture(PropertyName);
            }
        }

        return null; 
    }
    
    /// <summary>
    /// Returns 1.0 when the material or property is absent, so callers treat an unknown metallic
    /// value as fully metallic.
    /// </summary>
    float extractfloat(Material target, string PropertyName)
    {
        if (target == null)
            return 1.0f; 

        if (target.HasProperty(PropertyName))
        {
            return target.GetFloat(PropertyName); 
        }

        return 1.0f; 
    }
    #endregion
    
    
    public IProceduralLevelElement.LevelElementClassifier Classifier
    {
        get { return IProceduralLevelElement.LevelElementClassifier.None; }
    }
    
    /// <summary>
    /// Emptying the dictionary is what lets the next BuildDictionary rebuild it and reset the
    /// cached Substance results.
    /// </summary>
    public void CleanUp()
    {
        MaterialDictionary.Clear();
    }

    public void DebugGenerate(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        BuildMaterials();
    }

    /// <summary>
    /// Builds everything in one synchronous step, then waits one fixed update before finishing.
    /// </summary>
    public System.Collections.IEnumerator GenerateLevelElements(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        BuildMaterials();
        yield return new WaitForFixedUpdate();
    }

    public System.Collections.IEnumerator FinalizeLevelElements(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        yield return new WaitForFixedUpdate();
    }
    
    public string GeneratorMessage()
    {
        return "Generating temporary materials";
    }

    /// <summary>
    /// Holding Space and G and pressing P clears the cached Substance output of every entry in the
    /// dictionary, then reruns BuildMaterials. The dictionary is non-empty, so BuildDictionary
    /// returns at once. The lists and filtering stay as they were; only texture generation and the
    /// random picks are redone.
    /// </summary>
    private void Update()
    {
        if (Input.GetKey(KeyCode.Space))
        {
            if (Input.GetKey(KeyCode.G))
            {
                // GetKeyDown is true only in the frame the key goes down, so holding P triggers
                // one rebuild rather than one per frame.
                if (Input.GetKeyDown(KeyCode.P))
                {
                    foreach (var kvp in MaterialDictionary)
                    {
                        for (int i = 0; i < kvp.Value.Count; i++)
                        {
                            kvp.Value[i].SubstanceResult = null;
                        }
                    }
                    
                    BuildMaterials();
                }
            }
        }
    }
}
