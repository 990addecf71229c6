/*
 * An inventory item that describes one gemstone by five graded attributes: element color, shape,
 * clarity, cut and carat. It builds a string key from these attributes and fills tooltip entries
 * that add readable descriptions and a numeric carat value.
 */
using Essentials.Crossplatform.WebRequests.HODL;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

public class HODLGemstone : Core
{
    public HODLElement Color;
    public HODLGemstoneShape Shape;
    public HODLGemstoneClarity Clarity;
    public HODLGemstoneCut Cut;
    public HODLGemstoneCarat Carat;

    /// <summary>
    /// The sum of the three grade enums' integer values, using the same formula as
    /// HODLGemstoneCard's card grading.
    /// </summary>
    public int Rarity => (int)Clarity + (int)Cut + (int)Carat;

    internal string GetKey()
    {
        // Uses enum names, not numbers, so a Good cut appears as "Good" in the key.
        return "GEMSTONE_" + ID + "_" + Color + "_" + Clarity + "_" + Cut + "_" + Carat + "_" + itemType;
    }

    /// <summary>
    /// -1 until it is set from a wallet asset key; also used as the random seed of the 3D model.
    /// </summary>
    public int NFTID = -1;

    public override void AdditionalInformation(Dictionary<string, string> tooltipInformation)
    {
        tooltipInformation["NFTID"] = "#" + NFTID.ToString();
        tooltipInformation["Color"] = Color.ToString();
        tooltipInformation["Shape"] = Shape.ToString();
        tooltipInformation["Clarity"] = Clarity.ToString();
        tooltipInformation["Cut"] = Cut.ToString();
        tooltipInformation["Carat"] = Carat.ToString();

        string clarityDescription = ((Clarity == HODLGemstoneClarity.I) ? "Included (I)" :
        (Clarity == HODLGemstoneClarity.SI) ? "Slightly Included (SI)" :
        (Clarity == HODLGemstoneClarity.VSI) ? "Very Slightly Included (VSI)" :
        (Clarity == HODLGemstoneClarity.VVSI) ? "Very, Very Slightly Included (VVSI)" :
        (Clarity == HODLGemstoneClarity.FL) ? "Flawless (FL)" :
        "Unknown clarity");
        tooltipInformation["Clarity_Description"] = clarityDescription;
        string caratNumberText = Carat switch
        {
            HODLGemstoneCarat.VerySmall => "0.75",
            HODLGemstoneCarat.Small => "0.9",
            HODLGemstoneCarat.Medium => "1",
            HODLGemstoneCarat.Big => "1.1",
            HODLGemstoneCarat.VeryBig => "1.25",
            _ => null,
        };
        // Replaces the enum name stored under "Carat" above with a number, e.g. Big becomes "1.1";
        // unknown values give an empty string.
        tooltipInformation["Carat"] = caratNumberText ?? "";
        string shapeDescription = ((Shape == HODLGemstoneShape.Round) ? "Round" :
        (Shape == HODLGemstoneShape.Princess) ? "Square" :
        (Shape == HODLGemstoneShape.Trillon) ? "Triangle" :
        "Unknown Shape");
        tooltipInformation["Shape_Description"] = shapeDescription;

    }
}
