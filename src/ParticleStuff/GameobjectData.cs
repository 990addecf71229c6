/*
 * Holds the health, mana and death state of a game object and runs its damage, healing,
 * regeneration and death flow. DoDamage lets OnDamageCalculation handlers change the damage,
 * subtracts it, then reports through OnDamaged. Update notices health at or below zero and kills
 * the object through an animation, an event sequence or _ForceKill, while FixedUpdate adds
 * regeneration and clamps both pools. Enabling restores full health and mana, so a deactivated
 * object comes back whole. RigidBodyManifest snapshots a Rigidbody's motion, mass and drag values.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class RigidBodyManifest
{
    public Vector3 velocity, angularVelocity;
    public float mass, drag, angularDrag;

    public RigidBodyManifest(Rigidbody rb)
    {
        velocity = rb.velocity;
        angularVelocity = rb.angularVelocity;
        mass = rb.mass;
        angularDrag = rb.angularDrag;
        drag = rb.drag;
    }
}

//This script is for holding information about any game objects in the game such as ships, structures, etc.
public class GameobjectData : MonoBehaviour {

	public enum ObjectClassifier { None = 0, Torpedo=1, SmallShip = 2, MediumShip = 3, LargeShip = 4, VeryLargeShip = 5, SmallPlattform = 6, MediumPlattform = 7, LargePlattform = 8, VeryLargePlattform = 9, Boss = 10, PlayerShip = 11, MiniBoss = 12, SmallMine = 13, MediumMine = 14, LargeMine = 15, SmallProp = 16, MediumProp = 17, LargeProp = 18, Artefact = 19,AttachmentSmall = 20,AttachmentMedium = 21,AttachmentLarge = 22, }

    public delegate void OnDamagedEventHandler(DamageCalculationEventArgs damageArguments);

    public ObjectClassifier Classifier;

    public float Health = 100, MaxHealth = 100;

	public float Mana = 100, MaxMana = 100;

	public Transform PivotPoint;
	public float Healthregeneration_Second = 0;
	public float Manaregeneration_Second = 10;

	public bool Killable = true;
	public bool Alive = true;
    public bool DestroyOnDeath;
	public GameObject DeathEffect;
	public float DeathEffectScale;
	public Animation DeathAnimation;
    public EventSequence DeathSequence;

    public UnityEvent OnKilled;
    public UnityEvent OnHealed;
    public UnityEvent OnRessurected;
    public UnityEvent OnDeathDodged;

    public event OnDamagedEventHandler OnDamaged;
    public event Action<DamageCalculationEventArgs> OnDamageCalculation;
    public event Action<HealCalculationEventArgs> OnHeal;
    public event Action<RegenerationCalculationEventArgs> OnRegenerationCalculation;



    //Cached start datas
    [NonSerialized]
    public RigidBodyManifest PhysicsManifest;

    /// <summary>
    /// Both argument objects are static, so every instance shares them and each call overwrites
    /// them; handlers can only rely on their contents during the call.
    /// </summary>
    static RegenerationCalculationEventArgs RegenerationCalculationArguments = new RegenerationCalculationEventArgs();
    static HealCalculationEventArgs HealCalculationArguments = new HealCalculationEventArgs();


    public void DoDamage(float Damage, GameobjectData Origin, ElementType Type = ElementType.None, GameObject Caller = null)
    {
        var DamageCalculationArguments = new DamageCalculationEventArgs(); // one per hit: a handler's own DoDamage (DamageLink) must not overwrite it
        DamageCalculationArguments.Damage = Damage;
        DamageCalculationArguments.Origin = Origin;
        DamageCalculationArguments.Type = Type;
        DamageCalculationArguments.Victim = this;

        OnDamageCalculation?.Invoke(DamageCalculationArguments); // for things like resists.

        Health -= DamageCalculationArguments.Damage;
        // A hit that leaves Health below zero skips OnDamaged, so listeners such as
        // DamageIndicator and MeasureDPS never see it; a result of exactly zero still reports.
        if (Health < 0)
        {
            return;
        }
        OnDamaged?.Invoke(DamageCalculationArguments);
    }

    void Update()
    {
        // Alive makes the death path run once; the animation and sequence branches return early,
        // skipping _ForceKill and this frame's clamps.
        if (Killable && Health <= 0 && Alive)
        {
            Alive = false;

            if (DeathAnimation)
            {
                DeathAnimation.Play();
                return;
            }else if (DeathSequence)
            {
                DeathSequence._Startsequence();
                return;
            }
            else
            {
                _ForceKill();
            }
        }

        if (Health > MaxHealth)
        {
            Health = MaxHealth;
        }

        if (Mana > MaxMana)
        {
            Mana = MaxMana;
        }
    }

    void FixedUpdate()
    {
        RegenerationCalculationArguments.HealthRegeneration = Healthregeneration_Second;
        RegenerationCalculationArguments.ManaRegeneration = Manaregeneration_Second;
        RegenerationCalculationArguments.Target = this;
        //Do calculations
        OnRegenerationCalculation?.Invoke(RegenerationCalculationArguments);

        //Set dataslots.
        if (Health > 0 || !Killable) // a lethal hit waits for its death check in Update
            Health += RegenerationCalculationArguments.HealthRegeneration / 60;
        // Rates are per second and one sixtieth is added each fixed step, so
        // Manaregeneration_Second 10 adds about 0.167 per step.
        Mana += RegenerationCalculationArguments.ManaRegeneration / 60;

        // The clamp also lifts negative Health to 0 each fixed step; Update still treats 0 as
        // dead.
        Health = Math.Clamp(Health, 0, MaxHealth);
        Mana = Math.Clamp(Mana, 0, MaxMana);
    }

    void OnEnable()
    {
        Alive = true;
        // Resets on every enable, including reactivation after _ForceKill deactivated the object.
        Health = MaxHealth;
        Mana = MaxMana;
        if (DeathAnimation)
        {
            DeathAnimation.Rewind();
        }
    }

    public void _HealFull()
    {
        // Healing an active object at or below zero health revives it and counts as dodging death.
        if(Health <= 0 && gameObject.activeSelf) {
            Alive = true;
            OnDeathDodged?.Invoke();
        }

        Health = MaxHealth;
        // HealAmount is set to Int32.MaxValue alongside IsFullHeal, so listeners see an unbounded
        // heal.
        HealCalculationArguments.HealAmount = Int32.MaxValue;
        HealCalculationArguments.Origin = null;
        HealCalculationArguments.Victim = this;
        HealCalculationArguments.Type = ElementType.None;
        HealCalculationArguments.IsFullHeal = true;

        OnHeal?.Invoke(HealCalculationArguments);
        OnHealed?.Invoke();
    }

    public void _Ressurect()
    {
        Alive = true;
        Health = MaxHealth;
    }

    public void _Destroy()
    {
        // Marks the object for death; if Killable, Update carries it out on the next frame.
        Health = -1000;
    }

    public void _ForceKill()
    {
        Alive = false;
        if (OnKilled != null)
        {
            OnKilled.Invoke();
        }
        // Only the first ParticleDetacher found on this object or its children is detached.
        if (GetComponentInChildren<ParticleDetacher>() != null)
        {
            GetComponentInChildren<ParticleDetacher>().DetachParticles();
        }

        if (DeathEffect != null)
        {
            var effect = Instantiate(
                DeathEffect, transform.position, transform.rotation).transform;

            if (effect)
            {
                effect.localScale = Vector3.one * DeathEffectScale;
                effect.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
                if (PivotPoint != null)
                {
                    effect.position = PivotPoint.position;
                }
            }
        }
        // Destroy takes effect at the end of the frame; the other path deactivates the object, and
        // OnEnable later restores its stats.
        if (DestroyOnDeath)
        {
            Destroy(gameObject);
        }else
        {
            gameObject.SetActive(false);
        }

        if (Health > MaxHealth)
        {
            Health = MaxHealth;
        }

        if (Mana > MaxMana)
        {
            Mana = MaxMana;
        }

    }
}
