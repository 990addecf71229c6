/*
 * Turns one wallet asset, a string key plus a dictionary holding an "attributes" dictionary, into
 * a new HODLGemstone. A template is picked by shape and color from HODLGemstoneTemplates and
 * cloned, then each attribute string is mapped to its enum. Each mapping throws ArgumentException
 * for a string it does not know.
 */
using Essentials.Crossplatform.WebRequests.HODL;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;
using System;
using System.Data.Common;
using UnityEngine.SocialPlatforms;

public static class HODLGemstoneConverter
{

    public static HODLGemstone ConvertToHODLGemstone(string key,Dictionary<string, object> gemFighter)
    {
        // Expects the "Color", "Shape", "Clarity", "Cut" and "Carat" entries to be strings; a
        // missing key throws KeyNotFoundException.
        var attributes = gemFighter["attributes"] as Dictionary<string, object>;
        var color = ConvertColor(attributes["Color"] as string);
        var shape = ConvertShape(attributes["Shape"] as string);

        HODLGemstone gemPrefabToClone = null;
        // Each template list is indexed by the element's integer value, so each list must have one
        // entry per element. ConvertShape throws for any other shape, so one of these cases always
        // matches.
        switch (shape)
        {
            case HODLGemstoneShape.Round:
                gemPrefabToClone = HODLGemstoneTemplates.Instance.Gemstones_Round[(int)color];
                break;
            case HODLGemstoneShape.Princess:
                gemPrefabToClone = HODLGemstoneTemplates.Instance.Gemstones_Princess[(int)color];
                break;
            case HODLGemstoneShape.Trillon:
                gemPrefabToClone = HODLGemstoneTemplates.Instance.Gemstones_Trillon[(int)color];
                break;
        }

        // Cloning keeps the template untouched and gives every asset its own item instance.
        var CreatedGemstone = GameObject.Instantiate(gemPrefabToClone);
        // The asset key must be an integer string, otherwise int.Parse throws.
        CreatedGemstone.NFTID = int.Parse(key);
        CreatedGemstone.Color = ConvertColor(attributes["Color"] as string);
        CreatedGemstone.Shape = ConvertShape(attributes["Shape"] as string);
        CreatedGemstone.Clarity = ConvertClarity(attributes["Clarity"] as string);
        CreatedGemstone.Cut = ConvertCut(attributes["Cut"] as string);
        // Invariant culture makes "0.75" parse the same way in every locale.
        CreatedGemstone.Carat = ConvertCarat(float.Parse(attributes["Carat"] as string, CultureInfo.InvariantCulture));

        return CreatedGemstone;
    }

    private static HODLElement ConvertColor(string color)
    {
        return color switch
        {
            "Fire" => HODLElement.Fire,
            "Ice" => HODLElement.Ice,
            "Wind" => HODLElement.Wind,
            "Earth" => HODLElement.Earth,
            "Thunder" => HODLElement.Thunder,
            "Water" => HODLElement.Water,
            "Light" => HODLElement.Light,
            "Darkness" => HODLElement.Darkness,
            _ => throw new ArgumentException("Unknown color: " + color),
        };
    }

    private static HODLGemstoneShape ConvertShape(string shape)
    {
        return shape switch
        {
            "Round" => HODLGemstoneShape.Round,
            "Princess" => HODLGemstoneShape.Princess,
            "Trillon" => HODLGemstoneShape.Trillon,
            _ => throw new ArgumentException("Unknown shape: " + shape),
        };
    }

    private static HODLGemstoneClarity ConvertClarity(string clarity)
    {
        return clarity switch
        {
            "I" => HODLGemstoneClarity.I,
            "SI" => HODLGemstoneClarity.SI,
            "VSI" => HODLGemstoneClarity.VSI,
            "VVSI" => HODLGemstoneClarity.VVSI,
            "FL" => HODLGemstoneClarity.FL,
            _ => throw new ArgumentException("Unknown clarity: " + clarity),
        };
    }

    private static HODLGemstoneCut ConvertCut(string cut)
    {

        return cut switch
        {
            "Poor" => HODLGemstoneCut.Poor,
            "Fair" => HODLGemstoneCut.Fair,
            "Good" => HODLGemstoneCut.Good,
            "VeryGood" => HODLGemstoneCut.VeryGood,
            "Excellent" => HODLGemstoneCut.Excellent,
            _ => throw new ArgumentException("Unknown cut: " + cut),
        };
    }

    /// <summary>
    /// Only exact float matches are recognized; any other value, such as 1.25 or 2, becomes
    /// VeryBig.
    /// </summary>
    private static HODLGemstoneCarat ConvertCarat(float carat)
    {


        if (carat.Equals(0.75f)) return HODLGemstoneCarat.VerySmall;
        else if (carat.Equals(0.9f)) return HODLGemstoneCarat.Small;
        else if (carat.Equals(1f)) return HODLGemstoneCarat.Medium;
        else if (carat.Equals(1.1f)) return HODLGemstoneCarat.Big;
        else return HODLGemstoneCarat.VeryBig;

    }
}
