/*
 * Shield that, when it sits under a ShipController, builds a hidden procedural-content child under
 * the ship from the parent ProceduralContent key and ShieldMaterial, then hooks the ship's damage
 * and regeneration calculations. ActivateAbility shows that child and DeactivateAbility hides it,
 * and the child's active state is the only switch the handlers check. While active, damage is paid
 * from the victim's mana and mana regeneration is multiplied. OnDestroy unhooks the handlers and
 * destroys the child.
 */
using Sollevik.Core.Samples;
using Sollevik.Core.Synty.Defense;
using Sollevik.MasterScene;
using UnityEngine;

public class GrowingShield : BasicShield
{
    ProceduralContentCaller proceduralcaller;
    Transform root;

    private void Start()
    {
        if(!gameObject.GetComponentInParent<ShipController>())
        {
            // Without a ShipController, nothing is created or subscribed, and proceduralcaller
            // stays null.
            return;
        }

        root = gameObject.GetComponentInParent<ShipController>().transform;

        //Setup Procedural Renderer
        proceduralcaller = new GameObject("PROCEDURALROOT").AddComponent<ProceduralContentCaller>();
        proceduralcaller.transform.SetParent(root);
        proceduralcaller.transform.localPosition = Vector3.zero;
        proceduralcaller.transform.localRotation = Quaternion.identity;
        proceduralcaller.transform.localScale = Vector3.one;
        proceduralcaller.Key = gameObject.GetComponentInParent<ProceduralContent>().Key;
        proceduralcaller.MaterialOverride.Add(ShieldMaterial);
        proceduralcaller.LoadProceduralContent();
        // The shield visual starts hidden, so the handlers have no effect until ActivateAbility.
        proceduralcaller.gameObject.SetActive(false);

        root.GetComponent<GameobjectData>().OnDamageCalculation += BasicShield_OnDamageCalculation1;
        root.GetComponent<GameobjectData>().OnRegenerationCalculation += BasicShield_OnRegenerationCalculation;
    }

    private void BasicShield_OnRegenerationCalculation(RegenerationCalculationEventArgs obj)
    {
        if(proceduralcaller.gameObject.activeSelf)
        {
            obj.ManaRegeneration *= ManaRegenerationMultiplier;
        }
    }

    private void BasicShield_OnDamageCalculation1(DamageCalculationEventArgs obj)
    {
        if(proceduralcaller.gameObject.activeSelf)
        {
            // Example with ManaDamageMultiplier 2 and Damage 10: at Mana 25 the mana drops to 5
            // and damage becomes 0. At Mana 15 the mana drops to 0 and the full 10 damage goes
            // through.
            if(obj.Victim.Mana >= obj.Damage * ManaDamageMultiplier)
            {
                
                    obj.Victim.Mana -= obj.Damage * ManaDamageMultiplier;
                    obj.Damage = 0;
                
            }
            else
            {
                
                    obj.Victim.Mana = 0;
                
            }
        }
    }

    public override void ActivateAbility()
    {
        proceduralcaller.gameObject.SetActive(true);
    }

    public override void DeactivateAbility()
    {
        proceduralcaller.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if(Application.isPlaying)
        {
            if(root)
            {
                // The handlers are removed from the ship's GameobjectData so it stops calling this
                // shield after destruction.
                root.GetComponent<GameobjectData>().OnDamageCalculation -= BasicShield_OnDamageCalculation1;
                root.GetComponent<GameobjectData>().OnRegenerationCalculation -= BasicShield_OnRegenerationCalculation;
            }
            if(proceduralcaller)
            {
                // The procedural child is parented to the ship, not to this shield, so it has to
                // be destroyed explicitly.
                Destroy(proceduralcaller.gameObject);
            }
        }
    }

}
