/*
 * Builds the procedural 3D gemstone for one set of attributes by driving an InclusionGenerator. It
 * swaps the base mesh by shape, adds random inclusions and cracks by clarity, sets materials and
 * scales by cut and carat. It can also push the same attributes to a linked NFT card. Generation
 * is seeded so that a given seed and set of grades always produce the same gem.
 */
using Sollevik.AdvancedGemShader.Inclusion;
using Sollevik.Utility;
using System.Collections.Generic;
using UnityEngine;

public class HODLGemstoneObject : MonoBehaviour
{

    public InclusionGenerator GemManipulator;

    [Header("Preview")]
    public bool EnablePreview = false;
    public int InitialSeed;

    public HODLElement Color;
    public HODLGemstoneShape Shape;
    public HODLGemstoneClarity Clarity;
    public HODLGemstoneCut Cut;
    public HODLGemstoneCarat Carat;

    /// <summary>
    /// Static, so it is shared by all gemstone objects; HODLGemstonePallete clears it.
    /// </summary>
    public static Dictionary<string, Mesh> ProceduralGemstoneLibrary = new Dictionary<string, Mesh>();


    [System.Serializable]
    public class HODLShapeInformation
    {
        public Mesh RoundMesh;
        public Mesh PrincessMesh;
        public Mesh TrillonMesh;

    }

    [System.Serializable]
    public class HODLInclusionInformation
    {
        public Material InclusionMaterial;
        public Material CracksMaterial;
        /// <summary>
        /// Both arrays are indexed by clarity; x is the minimum and y the exclusive maximum of the
        /// random count.
        /// </summary>
        public Vector2Int[] NumInclusionsMinMax;
        public Vector2Int[] NumCracksMinMax;

    }
    [System.Serializable]
    public class HODLCutInformation
    {
        /// <summary>
        /// Indexed by cut; multiplied by the carat scaling to give the final scale.
        /// </summary>
        public Vector3[] CutScalings;
    }

    [System.Serializable]
    public class HODLCaratInformation
    {
        public float[] CaratScalings;
    }

    public HODLShapeInformation ShapeSettings;
    public HODLInclusionInformation InclusionSettings;
    public HODLCutInformation CutSettings;
    public HODLCaratInformation CaratSettings;


    public HODLGemstoneCard NFTCard;

    private void OnValidate()
    {
        if (EnablePreview)
        {
            GenerateGemstone();
        }
    }

    public void GenerateGemstone()
    {

        // Clears inclusions from any earlier generation before rebuilding.
        GemManipulator.Reset(false);
        //Seeded random so the same gemstone is always generated the same way
        var state = Random.state;
        Random.InitState(InitialSeed);

        //Modify shape
        switch (Shape)
        {
            case HODLGemstoneShape.Round:
                GemManipulator._OriginalMesh = ShapeSettings.RoundMesh;
                break;
            case HODLGemstoneShape.Princess:
                GemManipulator._OriginalMesh = ShapeSettings.PrincessMesh;
                break;
            case HODLGemstoneShape.Trillon:
                GemManipulator._OriginalMesh = ShapeSettings.TrillonMesh;
                break;
        }

        
        Vector2Int numInclusionsMinMax = InclusionSettings.NumInclusionsMinMax[(int)Clarity];
        // Because Random.Range with ints excludes y, a range of (2, 5) yields 2, 3 or 4.
        int numInclusions = Random.Range(numInclusionsMinMax.x, numInclusionsMinMax.y);
        // Slot 3 holds inclusions. Its counter is zeroed, then inclusions are added until the
        // target is met, with at most 10000 attempts.
        GemManipulator.AdditionalInclusion[3].NumInclusions = 0;

        for (int i = 0; i < 10000; i++)
        {
            GemManipulator.AddAdditionalInclusion(3);
            if (GemManipulator.AdditionalInclusion[3].NumInclusions >= numInclusions) break;
        }

        Vector2Int numCracksMinMax = InclusionSettings.NumCracksMinMax[(int)Clarity];
        int numCracksInclusions = Random.Range(numCracksMinMax.x, numCracksMinMax.y);
        // Slot 4 holds cracks and is filled the same way as the inclusions.
        GemManipulator.AdditionalInclusion[4].NumInclusions = 0;

        for (int i = 0; i < 10000; i++)
        {
            GemManipulator.AddAdditionalInclusion(4);
            if (GemManipulator.AdditionalInclusion[4].NumInclusions >= numCracksInclusions) break;
        }


        //Cuts
        GemManipulator.AddAdditionalInclusion(0);
        // Slots 0, 1 and 2 each get exactly one entry.
        GemManipulator.AddAdditionalInclusion(1);
        GemManipulator.AddAdditionalInclusion(2);

        //Seperate
        if (Clarity == HODLGemstoneClarity.FL)
        {
            MeshRenderer renderer = GemManipulator.GetComponent<MeshRenderer>();
            // Flawless gems keep only the first four materials, so inclusions and cracks are not
            // rendered. The renderer must already have at least four materials.
            renderer.sharedMaterials = new Material[] { renderer.sharedMaterials[0], renderer.sharedMaterials[1], renderer.sharedMaterials[2], renderer.sharedMaterials[3] };
        }
        else
        {
            MeshRenderer renderer = GemManipulator.GetComponent<MeshRenderer>();
            renderer.sharedMaterials = new Material[] { renderer.sharedMaterials[0], renderer.sharedMaterials[1], renderer.sharedMaterials[2], renderer.sharedMaterials[3],InclusionSettings.InclusionMaterial, InclusionSettings.CracksMaterial };
        }

        Vector3 cutScale = CutSettings.CutScalings[(int)Cut];
        float caratScale = CaratSettings.CaratScalings[(int)Carat];
        // Example: a cut scaling of (1, 0.9, 1) and a carat scaling of 1.1 give (1.1, 0.99, 1.1).
        GemManipulator.transform.localScale = cutScale * caratScale;


        //Update nft card info
        if(NFTCard)
        {
            NFTCard.Color = Color;
            NFTCard.Carat = Carat;
            NFTCard.Cut = Cut;
            NFTCard.Clarity = Clarity;
            NFTCard.Shape = Shape;
            NFTCard.PreviewGemstone();
        }



        // Restores the state saved before seeding.
        Random.state = state;
    }

    /// <summary>
    /// Maps each carat grade to a size factor; any other value gives 1.
    /// </summary>
    public float GetCaratSize()
    {
        switch (Carat)
        {
            case HODLGemstoneCarat.VeryBig:
                return 1.35f;
            case HODLGemstoneCarat.Big:
                return 1.25f;
            case HODLGemstoneCarat.Medium:
                return 1;
            case HODLGemstoneCarat.Small:
                return 0.85f;
            case HODLGemstoneCarat.VerySmall:
                return 0.75f;
        }
        return 1f;
    }
}
