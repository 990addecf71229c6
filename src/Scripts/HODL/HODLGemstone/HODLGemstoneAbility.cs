/*
 * When a gemstone item is attached, builds its 3D model from the item's grades and passes the same
 * grades as numeric effects to every procedural ability under this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class HODLGemstoneAbility : MonoBehaviour, IItemAttachmentObject
{


    [HideInInspector]
    private HODLGemstoneObject GemstoneModel;

    public void Attached(BasicItem item)
    {
        // Looked up lazily, and inactive children are included, so the model is found even when
        // hidden.
        if (!GemstoneModel) GemstoneModel = GetComponentInChildren<HODLGemstoneObject>(true);
        HODLGemstone gemItem = item.DownCast<HODLGemstone>();

        // Seeding with the NFT id makes the same NFT always produce the same model.
        GemstoneModel.InitialSeed = gemItem.NFTID;
        GemstoneModel.Cut = gemItem.Cut;
        GemstoneModel.Clarity = gemItem.Clarity;
        GemstoneModel.Carat = gemItem.Carat;
        GemstoneModel.GenerateGemstone();

        //automatic equipping effects
        float size = (int)gemItem.Carat;
        float damage = (int)gemItem.Cut;
        float clarity = (int)gemItem.Clarity;

        Dictionary<string, float> gemstoneEffects = new Dictionary<string, float>();

        gemstoneEffects["SIZE"] = size;
        gemstoneEffects["DAMAGE"] = damage;
        gemstoneEffects["CLARITY"] = clarity;

        var proceduralAbilities = GetComponentsInChildren<IProceduralAbility>(true);

        foreach (var ability in proceduralAbilities)
        {
            ability.ModifyAbility(gemstoneEffects);
        }

    }

}
