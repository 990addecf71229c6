/*
 * Fills the layer slots of a set of target materials at random, using textures and colours drawn
 * from tagged material libraries, as one step of level generation. BuildDictionary first indexes
 * every library material under each tag of its container. It keeps that index until CleanUp
 * empties it. BuildMaterials then walks each entry and picks a random material for each tag slot.
 * It copies that material's textures into the entry's material through assignMaterial or
 * assignBaseMaterial, which put placeholder textures in place of missing maps. Enhanced entries
 * also get randomly sampled layer colours and emission colours.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HODLMaterialEngine : MonoBehaviour , IProceduralLevelElement
{
    [Header("NULL Placeholders")]
    public Texture2D WhiteDefaultTexture;
    public Texture2D BlackDefaultTexture;
    public Texture2D NormalDefaultTexture;
    public Texture2D HeightDefaultTexture;

    /// <summary>
    /// The only input read by BuildDictionary; each library holds containers that pair a material
    /// array with a set of tags.
    /// </summary>
    public MaterialLibrary[] Libraries;

    /// <summary>
    /// For each entry, its ReferenceMaterial is the material that gets written to, across four
    /// tag-driven texture slots plus an optional base slot.
    /// </summary>
    public MaterialEntry[] MaterialEntries;

    /// <summary>
    /// May be null, and BuildMaterials checks for that; each entry drives eight texture slots, a
    /// base slot, four colour layers and four emission layers.
    /// </summary>
    public MaterialEntry_Enhanced[] EnhanceMaterialEntries;

    /// <summary>
    /// Maps a tag string to every material filed under it. A material listed twice under one tag,
    /// through several containers or a repeated tag, appears twice and is picked twice as often.
    /// </summary>
    public Dictionary<string, List<Material>> MaterialDictionary = new Dictionary<string, List<Material>>(); 

    public void BuildDictionary()
    {

        // Acts as a cache: once filled, later calls reuse the index until CleanUp clears it, so
        // changes to Libraries made in between are not seen.
        if(MaterialDictionary.Count !=0)
        {
            return;
        }

        MaterialDictionary.Clear();

        for (int LibraryIndex = 0; LibraryIndex < Libraries.Length; LibraryIndex++)
        {
            MaterialLibrary MyLibrary = Libraries[LibraryIndex];

            for (int ContainerIndex = 0; ContainerIndex < MyLibrary.MaterialContainers.Count; ContainerIndex++)
            {
                MaterialContainer MyContainer = MyLibrary.MaterialContainers[ContainerIndex];

                for (int MaterialIndex = 0; MaterialIndex < MyContainer.Materials.Length; MaterialIndex++)
                {
                    Material MyMaterial = MyContainer.Materials[MaterialIndex];

                    // Each material is added once per tag of its container; a container tagged "A"
                    // and "B" holding three materials adds three entries to each of the two lists.
                    foreach(MaterialTag myTag in MyContainer.Tags)
                    {
                        // The list for a tag is created the first time that tag is met.
                        if (MaterialDictionary.ContainsKey(myTag.Tag) == false)
                        {
                            MaterialDictionary[myTag.Tag] = new List<Material>();
                        }

                        MaterialDictionary[myTag.Tag].Add(MyMaterial);


                    }


                 }
            }

        }
    }


    public void BuildMaterials()
    {

        // Must run first, because every slot lookup below reads MaterialDictionary.
        BuildDictionary();

        for (int MaterialEntryIndex = 0; MaterialEntryIndex < MaterialEntries.Length; MaterialEntryIndex++)
        {
            MaterialEntry MyMaterialEntry = MaterialEntries[MaterialEntryIndex];

            List<Material> Materials;

            // The int overload of Random.Range excludes its upper bound, so a list of 3 yields
            // index 0, 1 or 2. A tag that is unknown or has an empty list leaves that slot's
            // current textures on the material unchanged.
            if(MaterialDictionary.TryGetValue( MyMaterialEntry.MaterialTag_0.Tag , out Materials)&& Materials.Count > 0)
            {
                assignMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial, 0);
            }

            // Each slot draws on its own, so two slots sharing a tag can receive the same
            // material.
            if (MaterialDictionary.TryGetValue(MyMaterialEntry.MaterialTag_1.Tag, out Materials) && Materials.Count > 0)
            {
                assignMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial, 1);
            }


            if (MaterialDictionary.TryGetValue(MyMaterialEntry.MaterialTag_2.Tag, out Materials) && Materials.Count > 0)
            {
                assignMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial, 2);
            }

            if (MaterialDictionary.TryGetValue(MyMaterialEntry.MaterialTag_3.Tag, out Materials) && Materials.Count > 0)
            {
                assignMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial, 3);
            }

            // The base tag is optional; only it is checked for null before lookup, and it writes
            // only the unsuffixed _Base properties.
            if (MyMaterialEntry.BaseMaterialTag!=null && MaterialDictionary.TryGetValue(MyMaterialEntry.BaseMaterialTag.Tag, out Materials) && Materials.Count > 0)
            {
                assignBaseMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial);
            }


        }




        // Enhanced entries run after the plain ones; a material referenced by both ends up with
        // the enhanced values in any slot both set.
        if(EnhanceMaterialEntries !=null)
        {

            for(int MaterialEntryIndex =0; MaterialEntryIndex < EnhanceMaterialEntries.Length; MaterialEntryIndex++)
            {


                MaterialEntry_Enhanced MyMaterialEntry = EnhanceMaterialEntries[MaterialEntryIndex];

                List<Material> Materials;

                // Same draw-and-copy rule as the plain entries, extended to slots 0 through 7.
                if (MaterialDictionary.TryGetValue(MyMaterialEntry.MaterialTag_0.Tag, out Materials) && Materials.Count > 0)
                {
                    assignMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial, 0);
                }

                if (MaterialDictionary.TryGetValue(MyMaterialEntry.MaterialTag_1.Tag, out Materials) && Materials.Count > 0)
                {
                    assignMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial, 1);
                }


                if (MaterialDictionary.TryGetValue(MyMaterialEntry.MaterialTag_2.Tag, out Materials) && Materials.Count > 0)
                {
                    assignMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial, 2);
                }

                if (MaterialDictionary.TryGetValue(MyMaterialEntry.MaterialTag_3.Tag, out Materials) && Materials.Count > 0)
                {
                    assignMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial, 3);
                }

                if (MaterialDictionary.TryGetValue(MyMaterialEntry.MaterialTag_4.Tag, out Materials) && Materials.Count > 0)
                {
                    assignMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial, 4);
                }

                if (MaterialDictionary.TryGetValue(MyMaterialEntry.MaterialTag_5.Tag, out Materials) && Materials.Count > 0)
                {
                    assignMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial, 5);
                }

                if (MaterialDictionary.TryGetValue(MyMaterialEntry.MaterialTag_6.Tag, out Materials) && Materials.Count > 0)
                {
                    assignMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial, 6);
                }

                if (MaterialDictionary.TryGetValue(MyMaterialEntry.MaterialTag_7.Tag, out Materials) && Materials.Count > 0)
                {
                    assignMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial, 7);
                }


                if (MyMaterialEntry.BaseMaterialTag != null && MaterialDictionary.TryGetValue(MyMaterialEntry.BaseMaterialTag.Tag, out Materials) && Materials.Count > 0)
                {
                    assignBaseMaterial(Materials[Random.Range(0, Materials.Count)], MyMaterialEntry.ReferenceMaterial);
                }

                // Each colour source is evaluated at Random.value, a float from 0 to 1.
                // ColorEntry_8 through ColorEntry_11 are written to _Color_Layer_9 through
                // _Color_Layer_12, so the field number and the layer number differ by one.
                if(MyMaterialEntry.ColorEntry_8!=null)
                {


                    assignColor(MyMaterialEntry.ColorEntry_8.Evaluate(Random.value), MyMaterialEntry.ReferenceMaterial, 9);

                }


                if (MyMaterialEntry.ColorEntry_9 != null)
                {


                    assignColor(MyMaterialEntry.ColorEntry_9.Evaluate(Random.value), MyMaterialEntry.ReferenceMaterial, 10);
                    

                }


                if (MyMaterialEntry.ColorEntry_10 != null)
                {


                    assignColor(MyMaterialEntry.ColorEntry_10.Evaluate(Random.value), MyMaterialEntry.ReferenceMaterial, 11);

                }


                if (MyMaterialEntry.ColorEntry_11 != null)
                {


                    assignColor(MyMaterialEntry.ColorEntry_11.Evaluate(Random.value), MyMaterialEntry.ReferenceMaterial, 12);

                }


                // Emission sources use the same sampling and the same one-higher mapping, writing
                // _Emission_Layer_9 through _Emission_Layer_12.
                if (MyMaterialEntry.EmissionEntry_8 != null)
                {


                    assignEmissionColor(MyMaterialEntry.EmissionEntry_8.Evaluate(Random.value), MyMaterialEntry.ReferenceMaterial, 9);

                }


                if (MyMaterialEntry.EmissionEntry_9 != null)
                {


                    assignEmissionColor(MyMaterialEntry.EmissionEntry_9.Evaluate(Random.value), MyMaterialEntry.ReferenceMaterial, 10);


                }


                if (MyMaterialEntry.EmissionEntry_10 != null)
                {


                    assignEmissionColor(MyMaterialEntry.EmissionEntry_10.Evaluate(Random.value), MyMaterialEntry.ReferenceMaterial, 11);

                }


                if (MyMaterialEntry.EmissionEntry_11 != null)
                {


                    assignEmissionColor(MyMaterialEntry.EmissionEntry_11.Evaluate(Random.value), MyMaterialEntry.ReferenceMaterial, 12);

                }




            }


        }


    }





    /// <summary>
    /// Reads from referenceMaterial, the randomly picked library material, and writes to
    /// targetMaterial, the entry's material. The slot number is appended to each destination
    /// property name.
    /// </summary>
    private void assignMaterial(Material referenceMaterial, Material targetMaterial , int slot)
    {

        Texture2D AO = extracttexture(referenceMaterial , "_OcclusionMap");

        Texture2D diffuse = extracttexture(referenceMaterial, "_MainTex");

        Texture2D emission = extracttexture(referenceMaterial, "_EmissionMap");

        Texture2D height = extracttexture(referenceMaterial, "_ParallaxMap");

        Texture2D roughness = extracttexture(referenceMaterial, "_MetallicGlossMap");

        Texture2D normal = extracttexture(referenceMaterial, "_BumpMap");



        // A missing map gets a neutral placeholder, so every slot property is always overwritten
        // and no texture from an earlier pick stays behind.
        if (AO == null)
        {
            AO = WhiteDefaultTexture;
        }

        if (diffuse == null)
        {
            diffuse = WhiteDefaultTexture;
        }

        if (emission == null)
        {
            emission = BlackDefaultTexture;
        }

        if (height == null)
        {
            height = HeightDefaultTexture;
        }


        if (roughness == null)
        {


            // extractfloat returns 1.0 when the property is absent, so a source without _Metallic
            // gets the white texture.
            float metallic = extractfloat(referenceMaterial, "_Metallic");






            if (metallic > 0.5f)
            {
                roughness = WhiteDefaultTexture;
            }
            else
            {
                roughness = BlackDefaultTexture;
            }
        }


        if (normal == null)
        {
            normal = NormalDefaultTexture;
        }


        // With slot 2, this writes _OcclusionMap2. Diffuse is read from the source's _MainTex but
        // written to _DiffuseMap plus the slot number.
        targetMaterial.SetTexture("_OcclusionMap"+ slot.ToString(), AO);
        targetMaterial.SetTexture("_DiffuseMap" + slot.ToString(), diffuse);

        targetMaterial.SetTexture("_EmissionMap" + slot.ToString(), emission);

        targetMaterial.SetTexture("_ParallaxMap" + slot.ToString(), height);
        targetMaterial.SetTexture("_MetallicGlossMap" + slot.ToString(), roughness);

        targetMaterial.SetTexture("_BumpMap" + slot.ToString(), normal);



    }


    private void assignColor(Color color, Material targetMaterial, int slot)
    {
        targetMaterial.SetColor("_Color_Layer_" + slot.ToString(), color);
    }


    private void assignEmissionColor(Color color, Material targetMaterial, int slot)
    {
        targetMaterial.SetColor("_Emission_Layer_" + slot.ToString(), color);
    }




    /// <summary>
    /// Uses the same extraction and fallback rules as assignMaterial but targets fixed _Base
    /// property names, so any change to the fallbacks should be made in both methods.
    /// </summary>
    private void assignBaseMaterial(Material referenceMaterial, Material targetMaterial)
    {

        Texture2D AO = extracttexture(referenceMaterial, "_OcclusionMap");

        Texture2D diffuse = extracttexture(referenceMaterial, "_MainTex");

        Texture2D emission = extracttexture(referenceMaterial, "_EmissionMap");

        Texture2D height = extracttexture(referenceMaterial, "_ParallaxMap");

        Texture2D roughness = extracttexture(referenceMaterial, "_MetallicGlossMap");

        Texture2D normal = extracttexture(referenceMaterial, "_BumpMap");



        if (AO == null)
        {
            AO = WhiteDefaultTexture;
        }

        if (diffuse == null)
        {
            diffuse = WhiteDefaultTexture;
        }

        if (emission == null)
        {
            emission = BlackDefaultTexture;
        }

        if (height == null)
        {
            height = HeightDefaultTexture;
        }


        if (roughness == null)
        {


            float metallic = extractfloat(referenceMaterial, "_Metallic");






            if (metallic > 0.5f)
            {
                roughness = WhiteDefaultTexture;
            }
            else
            {
                roughness = BlackDefaultTexture;
            }
        }


        if (normal == null)
        {
            normal = NormalDefaultTexture;
        }


        targetMaterial.SetTexture("_BaseOcclusionMap", AO);
        targetMaterial.SetTexture("_BaseDiffuseMap", diffuse);

        targetMaterial.SetTexture("_BaseEmissionMap" , emission);

        targetMaterial.SetTexture("_BaseParallaxMap", height);
        targetMaterial.SetTexture("_BaseMetallicGlossMap", roughness);

        targetMaterial.SetTexture("_BaseBumpMap" , normal);



    }



    /// <summary>
    /// Returns null in three cases: the material is null, it lacks the property, or the property is
    /// unassigned. Callers treat null as the cue to use a placeholder.
    /// </summary>
    Texture2D extracttexture(Material target , string PropertyName)
    {

        if(target == null)
        {
            return null;
        }

        if (target.HasProperty(PropertyName) == false)
        {
            return null;
        }

        if(target.GetTexture(PropertyName)==null){

            return null;
        
        }
        else
        {
            // The as cast also yields null for textures that are not Texture2D, so those fall back
            // to placeholders too.
            return target.GetTexture(PropertyName) as Texture2D;
        }



    }


    float extractfloat(Material target, string PropertyName)
    {

        if (target == null)
        {
            return 1.0F;
        }

        if (target.HasProperty(PropertyName) == false)
        {
            return 1.0F;
        }
        else
        {
            return target.GetFloat(PropertyName);
        }



    }





    /// <summary>
    /// Emptying the index makes the next BuildDictionary rebuild it from Libraries.
    /// </summary>
    public void CleanUp()
    {

        MaterialDictionary.Clear();

    }

    /// <summary>
    /// Runs the whole material pass at once, without the coroutine wait.
    /// </summary>
    public void DebugGenerate(ProceduralLevelGenerator proceduralLevelGenerator)
    {

        BuildMaterials();

    }

    /// <summary>
    /// Does all the work in one step, then yields a single fixed-update wait before the generator
    /// continues.
    /// </summary>
    public IEnumerator GenerateLevelElements(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        BuildMaterials();
        yield return new WaitForFixedUpdate();
    }

    /// <summary>
    /// Status text shown while this generation step runs.
    /// </summary>
    public string GeneratorMessage()
    {
        return "Generating temporary materials";
    }

    /// <summary>
    /// No finalize work is done; the method only waits one fixed update.
    /// </summary>
    public IEnumerator FinalizeLevelElements(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        yield return new WaitForFixedUpdate();
    }

    /// <summary>
    /// Reports the None classifier to the level generator.
    /// </summary>
    public IProceduralLevelElement.LevelElementClassifier Classifier => IProceduralLevelElement.LevelElementClassifier.None;
}
