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

    private static void HODLRestService_OnRetrieveAssetSuccessful(HODLRestAPI.RetrieveAsset.Root arg1, string arg2)
    {
        if(arg1 != null)
        {
            Debug.Log("Asset: " + arg2 + " recieved" + arg1.asset.qty);
            if (float.TryParse(arg1.asset.qty, out var value))
            {
                AssetDatabase[arg2] = value;
            }
        }
    }
}
