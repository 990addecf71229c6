/*
 * Fires bullets on input or on demand, charging mana and enforcing a cooldown. _FireBullet runs
 * every modifier on this object and its parents in three passes: cost and cooldown adjustment,
 * bullet generation into a shared list, then per-bullet modification. If generation produced
 * nothing, it falls back to a single launcher shot. Until Start sets Owner, shots cost no mana,
 * and UpdateModifiers must be called again whenever modifier components change. While the
 * activation input is held, the owner's mana regeneration is multiplied by
 * RapidFireManaRegeneration.
 */
using Sollevik.Core.SollevikAttributes;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class BulletLauncherController : MonoBehaviour, IUserControllable, IOwnable
{
    public float cooldown = 0.5f;        //Global Cooldown
    public float ManaCost;
    /// <summary>
    /// Counts down every frame and may go below zero; a shot is allowed once it is at or below 0.
    /// </summary>
    float currentTime;                   //Global Cooldown Counter

    public float RapidFireManaRegeneration = 1;
    public BulletLauncher Launcher;    //Launcher of the bullets

    /// <summary>
    /// Starts empty, so firing before Start simply runs no modifiers.
    /// </summary>
    private BulletLauncherModifier[] modifiers = new BulletLauncherModifier[0];
    /// <summary>
    /// Reused for each shot and cleared at the start of _FireBullet, so it holds only the latest
    /// volley.
    /// </summary>
    private List<BulletScript> LaunchedBullets = new List<BulletScript>();

    public bool RapidFire;
    public bool AllowUserControl = true;
    public UnityEvent OnLaunchBullet;

    [Button("Launch Bullet")]
    public bool __DebugLaunch;

    public GameobjectData Owner
    {
        get;
        set;
    }

    public bool UserControlled
    {
        get;
        set;
    }

    public string ActivationButton
    {
        get;
        set;
    }
    public PlayerInput InputSystem
    {
        get;
        set;
    }

    void Start()
    {
        Owner = GetComponentInParent<GameobjectData>();
        UpdateModifiers();

        if (Owner)
        {
            Owner.OnRegenerationCalculation += Owner_OnRegenerationCalculation;
        }
    }

    void OnDrawGizmosSelected()
    {
        
        // Ticking __DebugLaunch while playing fires once and unticks it, still subject to cooldown
        // and mana.
        if(Application.isPlaying&&__DebugLaunch)
        {
            _FireBullet();
            __DebugLaunch = false;
        }
    }


    private void Owner_OnRegenerationCalculation(RegenerationCalculationEventArgs obj)
    {
        //Faster Mana Regen while the fire button is held
        if (InputSystem != null)
        {
            if (InputSystem.actions[ActivationButton].IsPressed())
            {
                obj.ManaRegeneration *= RapidFireManaRegeneration;
                return;
            }
        }
    }

    public void UpdateModifiers()
    {
        // Collects modifiers on this object and all its parents. Their order sets the order of
        // every pass, which matters when modifiers overwrite each other's values.
        modifiers = GetComponentsInParent<BulletLauncherModifier>();
    }

    void Update()
    {
        currentTime -= Time.deltaTime;

        if (UserControlled && AllowUserControl)
        {
            // RapidFire fires on every frame the button is held, limited only by the cooldown;
            // otherwise there is one shot per press.
            if (RapidFire)
            {
                if (InputSystem.actions[ActivationButton].IsPressed())
                {
                    _FireBullet();
                }
            } else {
                if (InputSystem.actions[ActivationButton].WasPressedThisFrame())
                {
                    _FireBullet();
                }
            }
        }
    }

    public void _FireBullet() {
        
        if (currentTime > 0)
        {
            return;
        }

        LaunchedBullets.Clear();

        float modifiedManaCost = ManaCost;
        float modifiedCooldown = cooldown;

        // Each modifier receives the previous modifier's result; a 0.5 cooldown through a Cooldown
        // modifier with multiplier 0.5 becomes 0.25.
        for (int i = 0; i < modifiers.Length; i++)
        {
            modifiedManaCost = modifiers[i].ModifyManacost(this, modifiedManaCost);
            modifiedCooldown = modifiers[i].ModifyCooldown(this, modifiedCooldown);
        }

        // Shots with no owner are free. With an owner, a shot fails when mana is below the
        // modified cost, and in that case the cooldown is not started.
        if (Owner)
        {
            if (Owner.Mana < modifiedManaCost)
            {
                return;
            }
            Owner.Mana -= modifiedManaCost;
        }

        currentTime = modifiedCooldown;

        for (int i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].GenerateBullets(LaunchedBullets, this);
        }

        // Default shot when no modifier generated a bullet; the launcher's Owner is synced first.
        if(LaunchedBullets.Count == 0)
        {
            Launcher.Owner = Owner;
            LaunchedBullets.Add(Launcher._LaunchBullet());
        }

        // Runs after all generation, so this pass sees bullets from every generator.
        for (int i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].ModifyBullets(LaunchedBullets);
        }

        OnLaunchBullet.Invoke();
    }

    private void OnDestroy()
    {
        if (Owner)
        {
            // Unsubscribes so the owner stops calling into a destroyed controller.
            Owner.OnRegenerationCalculation -= Owner_OnRegenerationCalculation;
        }
    }
}
