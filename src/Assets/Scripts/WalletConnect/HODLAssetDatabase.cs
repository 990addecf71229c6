/*
 * Keeps the latest known quantity of each named asset in a static dictionary. The dictionary is
 * updated from one handler attached to the retrieve, add and use success events. The static
 * constructor seeds "Energy" with 0, so it can be read before any response arrives. Removing the
 * handler before adding it keeps it registered only once per event.
 */
using System.Collections.Generic;
using UnityEngine;

public static class HODLAssetDatabase
{
    public static Dictionary<string, float> AssetDatabase;

    static HODLAssetDatabase()
    {
        AssetDatabase = new Dictionary<string, float>();
        AssetDatabase["Energy"] = 0;

        HODLRestService.OnRetrieveAssetSuccessful -= HODLRestService_OnRetrieveAssetSuccessful;
        HODLRestService.OnAddAssetSuccessful -= HODLRestService_OnRetrieveAssetSuccessful;
        HODLRestService.OnUseAssetSuccessful -= HODLRestService_OnRetrieveAssetSuccessful;

        HODLRestService.OnRetrieveAssetSuccessful += HODLRestService_OnRetrieveAssetSuccessful;
        HODLRestService.OnAddAssetSuccessful += HODLRestService_OnRetrieveAssetSuccessful;
        HODLRestService.OnUseAssetSuccessful += HODLRestService_OnRetrieveAssetSuccessful;
    }

    private static void HODLRestService_OnRetrieveAssetSuccessful(HODLRestAPI.RetrieveAsset.Root response, string assetName)
    {
        if(response != null)
        {
            Debug.Log("Asset: " + assetName + " recieved" + response.asset.qty);
            // The quantity arrives as a string and is parsed with the current culture. When
            // parsing fails, the previous value stays unchanged.
            if (float.TryParse(response.asset.qty, out var value))
            {
                AssetDatabase[assetName] = value;
            }
        }
    }
}
