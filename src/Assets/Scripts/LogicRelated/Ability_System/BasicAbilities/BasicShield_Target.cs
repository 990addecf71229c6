/*
 * Holds extra procedural targets that a BasicShield also covers. The shield sets ShieldMaterial
 * and calls Initialize, which spawns one hidden shield-material copy per EffectTargets entry under
 * root. ActivateAbility and DeactivateAbility then show or hide all copies together. The shield
 * reads ProtectionTargets and hooks their damage and regeneration calculations.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasicShield_Target : BasicAbility
{
    [HideInInspector]
    public Material ShieldMaterial;

    public Transform root;

    /// <summary>
    /// Each entry's Key selects the procedural content loaded for one copy.
    /// </summary>
    public List<ProceduralContent> EffectTargets = new List<ProceduralContent>();

    public List<GameobjectData> ProtectionTargets = new List<GameobjectData>();

    private List<ProceduralContentCaller> proceduralcaller = new List<ProceduralContentCaller>();

    public void Initialize()
    {
        for (int i = 0; i < EffectTargets.Count; i++)
        {
            // Names carry the index so that copies under a shared root can be told apart.
            GameObject procitem = new GameObject("PROCEDURALROOT" + i.ToString());
            var procedural = procitem.AddComponent<ProceduralContentCaller>();
            // Parented to root rather than to this object, which is why OnDestroy destroys them
            // explicitly.
            procedural.transform.SetParent(root);
            procedural.transform.localPosition = new Vector3();
            procedural.transform.localRotation = Quaternion.identity;
            procedural.transform.localScale = Vector3.one;

            var content = gameObject.GetComponentInParent<ProceduralContent>();

            procedural.Key = EffectTargets[i].Key;
            // ShieldMaterial must be set before Initialize, as the shield does.
            procedural.MaterialOverride.Add(ShieldMaterial);

            procedural.LoadProceduralContent();

           procedural.gameObject.SetActive(false);

            proceduralcaller.Add(procedural);
        }
    }

    public override void ActivateAbility()
    {
        if (proceduralcaller == null)
        {
            return;
        }

        for (int i = 0; i < proceduralcaller.Count; i++)
        {
            proceduralcaller[i].gameObject.SetActive(true);
        }
    }

    public override void DeactivateAbility()
    {
        if (proceduralcaller == null)
        {
            return;
        }

        for (int i = 0; i < proceduralcaller.Count; i++)
        {
            proceduralcaller[i].gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (Application.isPlaying)
        {
            for (int i = 0; i < proceduralcaller.Count; i++)
            {
                Destroy(proceduralcaller[i].gameObject);
            }
        }
    }
}
