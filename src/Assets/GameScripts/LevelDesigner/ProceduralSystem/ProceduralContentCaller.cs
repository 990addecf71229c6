/*
 * Loads the shared procedural meshes for Key under this object through ProceduralDatabase but
 * never generates them itself. If the data is not ready, the database queues this caller and calls
 * LoadProceduralContent again after generation. wasLoaded keeps Start from repeating a load that
 * was already requested.
 */
using System.Collections.Generic;
using UnityEngine;
using Sollevik.Core.SollevikAttributes;
public class ProceduralContentCaller : MonoBehaviour
{
    public string Key = "";
    public List<Material> MaterialOverride = new List<Material>();
    public List<GameObject> DisableDuringGeneration = new List<GameObject>();

    private bool wasLoaded = false;

    private void Start()
    {
        if (!wasLoaded)
            LoadProceduralContent();
    }

    public void LoadProceduralContent()
    {
        if (this.Key == null || this.Key == "")
            return;

        ProceduralDatabase._GetProceduralData(this.Key, this);

        if (MaterialOverride.Count > 0)
        {
            //Override materials
            MeshRenderer[] renderers = this.GetComponentsInChildren<MeshRenderer>(true);
            // Renderers and overrides pair by index, inactive renderers included. With three
            // renderers and one override, only the first renderer changes.
            for (int n = 0; n < renderers.Length; n++)
            {
                if (n < MaterialOverride.Count)
                    renderers[n].sharedMaterial = MaterialOverride[n];
            }
        }

        wasLoaded = true;
    }
}
