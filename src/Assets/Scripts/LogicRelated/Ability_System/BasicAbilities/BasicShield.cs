/*
 * Turns mana into a damage shield for the ship and for any extra protection targets. Start spawns
 * a hidden shield copy of the ship's procedural content and hooks the damage and regeneration
 * calculations of the ship and of each protection target. While that copy is active, a hit is paid
 * from the victim's mana and reduced by DamageMitigation, and regeneration is scaled down. If mana
 * cannot cover a hit, the shield breaks and cannot be reactivated for BrokenRecoverySeconds.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class BasicShield : BasicAbility
{ 
    private ProceduralContentCaller proceduralcaller;

    public Material ShieldMaterial;

    /// <summary>
    /// Mana spent per point of damage absorbed.
    /// </summary>
    public float ManaDamageMultiplier = 1;

    /// <summary>
    /// Fraction of damage removed: 1 blocks all of it, 0.25 removes a quarter.
    /// </summary>
    public float DamageMitigation = 1;

    public float ManaRegenerationMultiplier = 0.1f;

    public float BrokenRecoverySeconds = 3;

    public bool IsBroken;

    public ParticleSystem BrokenEffect;

    private Transform root;

    private BasicShield_Target shieldTarget;

    public UnityEvent OnActivateShield;
    public UnityEvent OnDeactivateShield;
    
    private void Start()
    {
        // Target setup runs even without a ship, but the handlers act only while the ship's shield
        // copy exists and is active.
        shieldTarget = GetComponentInParent<BasicShield_Target>();
        if (shieldTarget)
        {
            shieldTarget.ShieldMaterial = ShieldMaterial;

            shieldTarget.Initialize();

            for (int i = 0; i < shieldTarget.ProtectionTargets.Count; i++)
            {
                shieldTarget.ProtectionTargets[i].OnDamageCalculation += BasicShield_OnDamageCalculation1;
                shieldTarget.ProtectionTargets[i].OnRegenerationCalculation += BasicShield_OnRegenerationCalculation;
            }
        }

        if (!gameObject.GetComponentInParent<ShipController>())
        {
            return;
        }

        root = gameObject.GetComponentInParent<ShipController>().transform;

        // The copy is parented to the ship root with an identity local transform, so it sits
        // exactly on the ship.
        GameObject procitem = new GameObject("PROCEDURALROOT");
        proceduralcaller = procitem.AddComponent<ProceduralContentCaller>();
        proceduralcaller.transform.SetParent(root);
        proceduralcaller.transform.localPosition = new Vector3();
        proceduralcaller.transform.localRotation = Quaternion.identity;
        proceduralcaller.transform.localScale = Vector3.one;

        // Uses the Key of the nearest ProceduralContent above, drawn with ShieldMaterial.
        proceduralcaller.Key = gameObject.GetComponentInParent<ProceduralContent>().Key;
        proceduralcaller.MaterialOverride.Add(ShieldMaterial);

        proceduralcaller.LoadProceduralContent();

        // Kept inactive until ActivateAbility; its activeSelf is the shield-up flag that both
        // handlers test.
        proceduralcaller.gameObject.SetActive(false);

        var rootData = root.GetComponent<GameobjectData>();

        if (rootData )
        {
            rootData.OnDamageCalculation += BasicShield_OnDamageCalculation1;
            rootData.OnRegenerationCalculation += BasicShield_OnRegenerationCalculation;
        }

        OnDeactivateShield?.Invoke();
    }

    private void BasicShield_OnRegenerationCalculation(RegenerationCalculationEventArgs obj)
    {
        if (proceduralcaller && proceduralcaller.gameObject.activeSelf) // no caller without a ship: never raised
        {
            obj.ManaRegeneration *= ManaRegenerationMultiplier;
                       
        }

        if (IsBroken)
        {
            // A broken shield blocks regeneration entirely, after any scaling above.
            obj.ManaRegeneration = 0f;
        }

        // Mana at exactly zero, as a broken shield leaves it, also switches the shield off.
        if(obj.Target.Mana == 0)
        {
            DeactivateAbility();
        }
    }

    private void BasicShield_OnDamageCalculation1(DamageCalculationEventArgs obj)
    {
        if (proceduralcaller && proceduralcaller.gameObject.activeSelf) // no caller without a ship: never raised
        {
            // Example: damage 10, multiplier 1 and mitigation 0.8 with 15 mana leave 5 mana and 2
            // damage.
            if(obj.Victim.Mana >= obj.Damage * ManaDamageMultiplier)
            {
                obj.Victim.Mana -= obj.Damage * ManaDamageMultiplier;

                obj.Damage = obj.Damage - (obj.Damage * DamageMitigation);
            }
            else
            {
                // Mana cannot cover the hit, so it is emptied and the damage passes through
                // unchanged.
                obj.Victim.Mana = 0;

                // IsBroken is set before the coroutine's first wait, so further hits during
                // recovery start no second coroutine.
                if (!IsBroken)
                {
                    StartCoroutine(RecoverBrokenShield());
                }
            }
        }
    }

    private IEnumerator RecoverBrokenShield()
    {
        if (BrokenEffect)
        {
            BrokenEffect.Play();
        }

        // CanActivate refuses until the wait ends, but the shield does not switch back on by
        // itself.
        DeactivateAbility();

        IsBroken = true;

        yield return new WaitForSeconds(BrokenRecoverySeconds);

        IsBroken = false;

        if (BrokenEffect)
        {
            BrokenEffect.Stop();
        }
    }

    public override void ActivateAbility()
    {
        // Without a ship no copy exists, so both hooks do nothing and the protection targets are
        // never switched.
        if(proceduralcaller == null)
        {
            return;
        }

        proceduralcaller.gameObject.SetActive(true);

        OnActivateShield?.Invoke();

        if (shieldTarget)
        {
            shieldTarget.ActivateAbility();
        }
    }

    public override void DeactivateAbility()
    {
        if (proceduralcaller == null)
        {
            return;
        }

        proceduralcaller.gameObject.SetActive(false);

        OnDeactivateShield?.Invoke();

        if (shieldTarget)
        {
            shieldTarget.DeactivateAbility();
        }
    }

    private void OnDestroy()
    {
        // Removes the handlers from the ship and from each protection target. The spawned copy
        // lives under the ship root, so it is destroyed explicitly.
        if (Application.isPlaying)
        {
            if(root)
            {
                var rootData = root.GetComponent<GameobjectData>();

                if (rootData)
                {
                    rootData.OnDamageCalculation -= BasicShield_OnDamageCalculation1;
                    rootData.OnRegenerationCalculation -= BasicShield_OnRegenerationCalculation;
                }
            }

            if (shieldTarget)
            {
                for (int i = 0; i < shieldTarget.ProtectionTargets.Count; i++)
                {
                    shieldTarget.ProtectionTargets[i].OnDamageCalculation -= BasicShield_OnDamageCalculation1;
                    shieldTarget.ProtectionTargets[i].OnRegenerationCalculation -= BasicShield_OnRegenerationCalculation;
                }
            }

            if (proceduralcaller)
            {
                Destroy(proceduralcaller.gameObject);
            }
           
        }
    }

    public override bool CanActivate()
    {
        if (IsBroken)
        {
            return false;
        }

        return true;
    }
}
