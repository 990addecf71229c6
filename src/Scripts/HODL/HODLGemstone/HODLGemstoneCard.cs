/*
 * Fills a UI card for one gemstone from its five attributes. Each attribute's integer value
 * indexes the matching array of sprites, texts or scales, so every array must be longer than the
 * largest enum value it is indexed by. The card's background is picked by comparing the summed
 * grades with a list of thresholds.
 */
using Sollevik.AdvancedGemShader.Inclusion;
using Sollevik.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HODLGemstoneCard : MonoBehaviour
{

    [Header("Preview")]
    public bool EnablePreview = false;

    public Image CardImage;
    public Sprite[] CardGradings;
    /// <summary>
    /// Must be sorted ascending and at least as long as CardGradings.
    /// </summary>
    public int[] CardGradingsThreshold;

    public HODLElement Color;
    public HODLGemstoneShape Shape;
    public HODLGemstoneClarity Clarity;
    public HODLGemstoneCut Cut;
    public HODLGemstoneCarat Carat;

    public HODLColorInformation ColorSettings;
    public HODLShapeInformation ShapeSettings;
    public HODLInclusionInformation InclusionSettings;
    public HODLCutInformation CutSettings;
    public HODLCaratInformation CaratSettings;

    [System.Serializable]
    public class HODLInclusionInformation
    {
        public string[] InclusionText;
        /// <summary>
        /// Three arrays, one per shape, each indexed by clarity.
        /// </summary>
        public Sprite[] InclusionSymbols_Round;
        public Sprite[] InclusionSymbols_Princess;
        public Sprite[] InclusionSymbols_Trillon;

        public TextMeshProUGUI InclusionTextDisplay;
        public Image InclusionSymbolImage;
    }
    [System.Serializable]
    public class HODLCutInformation
    {
        public string[] CutText;
        public Sprite[] CutSymbols;
        /// <summary>
        /// Indexed by cut, like CutText and CutSymbols.
        /// </summary>
        public Vector3[] CutSymbolsScale;

        public TextMeshProUGUI CutTextDisplay;
        public Image CutSymbolImage;
    }

    [System.Serializable]
    public class HODLCaratInformation
    {
        public string[] CaratText;

        public TextMeshProUGUI CaratTextDisplay;
    }

    [System.Serializable]
    public class HODLShapeInformation
    {
        public Sprite[] ShapeSymbols;
        public Image ShapeSymbolImage;
    }

    [System.Serializable]
    public class HODLColorInformation
    {
        public string[] ColorText;
        public TextMeshProUGUI ColorTextDisplay;
        public Sprite[] ColorSymbols;
        public Image ColorSymbolImage;
    }

    private void OnValidate()
    {
        // Lets the card refresh live in the editor whenever a field changes.
        if (EnablePreview)
        {
            PreviewGemstone();
        }
    }

    public void PreviewGemstone()
    {
        // Same sum as HODLGemstone.Rarity. Example with thresholds {4, 8, 12}: a value of 7 fails
        // 4, passes 8, and picks the second sprite.
        int value = (int)Carat + (int)Cut + (int)Clarity;
        for (int i = 0; i < CardGradings.Length; i++)
        {
            // If no threshold is reached, the sprite is left as it was.
            if (value <= CardGradingsThreshold[i])
            {
                CardImage.sprite = CardGradings[i];
                break;
            }
        }
        ShapeSettings.ShapeSymbolImage.sprite = ShapeSettings.ShapeSymbols[(int)Shape];
        CaratSettings.CaratTextDisplay.text = CaratSettings.CaratText[(int)Carat];

        CutSettings.CutTextDisplay.text = CutSettings.CutText[(int)Cut];
        CutSettings.CutSymbolImage.sprite = CutSettings.CutSymbols[(int)Cut];
        CutSettings.CutSymbolImage.transform.localScale = CutSettings.CutSymbolsScale[(int)Cut];

        InclusionSettings.InclusionTextDisplay.text = InclusionSettings.InclusionText[(int)Clarity];

        // The inclusion symbol depends on both shape and clarity; a shape outside these three
        // cases leaves the sprite unchanged.
        switch (Shape)
        {
            case HODLGemstoneShape.Round:
                InclusionSettings.InclusionSymbolImage.sprite = InclusionSettings.InclusionSymbols_Round[(int)Clarity];
                break;
            case HODLGemstoneShape.Princess:
                InclusionSettings.InclusionSymbolImage.sprite = InclusionSettings.InclusionSymbols_Princess[(int)Clarity];
                break;
            case HODLGemstoneShape.Trillon:
                InclusionSettings.InclusionSymbolImage.sprite = InclusionSettings.InclusionSymbols_Trillon[(int)Clarity];
                break;
        }

        ColorSettings.ColorSymbolImage.sprite = ColorSettings.ColorSymbols[(int)Color];
        ColorSettings.ColorTextDisplay.text = ColorSettings.ColorText[(int)Color];

    }
}
