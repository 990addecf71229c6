/*
 * Replaces the scene skybox with the material at the given index and refreshes the environment
 * lighting. A null list or an out-of-range index only logs an error.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwapEnvironment : MonoBehaviour
{
    public List<Material> skyboxMaterials;

    public void ApplyCubemap(int index)
    {
        if (skyboxMaterials != null && index >= 0 && index < skyboxMaterials.Count)
        {
            RenderSettings.skybox = skyboxMaterials[index];
            DynamicGI.UpdateEnvironment();
        }
        else
        {
            Debug.LogError("Invalid cubemap index");
        }
    }
}
