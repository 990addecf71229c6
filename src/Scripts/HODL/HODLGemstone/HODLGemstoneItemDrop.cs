/*
 * Fills this object's ItemSlot with a copy of a random template gemstone that has fixed grades:
 * VerySmall, Poor and I.
 */
using System.Collections.Generic;
using UnityEngine;

public class HODLGemstoneItemDrop : MonoBehaviour
{

    public List<HODLGemstone> Gemstones;

    void Start()
    {
        ItemSlot slot = GetComponent<ItemSlot>();
        // The upper bound is exclusive, so every list index can be picked; an empty list makes the
        // next line throw.
        int randomKeyIndex = Random.Range(0, Gemstones.Count);
        HODLGemstone randomGemstone = GameObject.Instantiate(Gemstones[randomKeyIndex]);
        randomGemstone.Carat = HODLGemstoneCarat.VerySmall;
        randomGemstone.Cut = HODLGemstoneCut.Poor;
        randomGemstone.Clarity = HODLGemstoneClarity.I;
        slot.Item = randomGemstone;
    }

}
