/*
 * Builds a hidden copy of a ship's procedural content for use as an effect layer. Start adds a
 * child with a ProceduralContentCaller under the ShipController. That child gets the Key of the
 * nearest parent ProceduralContent and EffectMaterial as its override, then is loaded and hidden.
 * Activate and Deactivate only toggle this copy, and OnDestroy removes it in play mode.
 */
using UnityEngine;
using Sollevik.Core.SollevikAttributes;
public class ProceduralHullEffect : MonoBehaviour
{
    public Material EffectMaterial;

    private ProceduralContentCaller proceduralcaller;
    private Transform root;

    public float Scale = 1;

    // Start is called before the first frame update
    void Start()
    {
        ShipController controller = this.gameObject.GetComponentInParent<ShipController>();
        // Without a ShipController above, proceduralcaller stays null and Activate and Deactivate
        // do nothing.
        if (!controller)
            return;
        
        root = controller.transform;
        proceduralcaller = new GameObject("PROCEDURALROOT").AddComponent<ProceduralContentCaller>();
        proceduralcaller.transform.SetParent(root);
        proceduralcaller.transform.localPosition = default;
        proceduralcaller.transform.localRotation = Quaternion.identity;
        proceduralcaller.transform.localScale = Vector3.one;
        proceduralcaller.Key = this.gameObject.GetComponentInParent<ProceduralContent>().Key;
        proceduralcaller.MaterialOverride.Add(EffectMaterial);
        proceduralcaller.LoadProceduralContent();
        proceduralcaller.gameObject.SetActive(false);

        // Scale is applied after loading, for example 1.05 turns the unit scale into (1.05, 1.05,
        // 1.05).
        proceduralcaller.transform.localScale = Scale * proceduralcaller.transform.localScale;
    }

    public void Activate()
    {
        if (proceduralcaller == null)
            return;

        proceduralcaller.gameObject.SetActive(true);
    }


    public void Deactivate()
    {
        if (proceduralcaller == null)
            return;

        proceduralcaller.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (Application.isPlaying && proceduralcaller)
            GameObject.Destroy(proceduralcaller.gameObject);
    }
}
