/*
 * Base class for pooled projectiles. Each fixed step it counts down currentLifetime, and on
 * reaching zero it marks the object dead and plays the expiration effect once. It also builds the
 * step's movement from moveDirection, speed, additionalmovement and any motion of the origin, then
 * calls the subclass's BulletMovement and the fork behavior. Contacts go through Hit, which skips
 * the owner and same-owner bullets, deals damage, plays the impact effect, raises OnBulletImpact
 * and calls the subclass's ImpactBehaviour. ResetBulletParameters prepares a reused instance from
 * a template, and OnDisable returns it to its container's queue.
 */
using System;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DigitalRuby;
using ThisOtherThing.UI;
using ThisOtherThing.UI.Shapes;

[RequireComponent(typeof(GameobjectData))]
public class BulletScript : MonoBehaviour
{
    public event Action OnBulletReset;
    public event Action<GameObject> OnBulletImpact;
    public List<IBulletPower> powereffects = new List<IBulletPower>();
    public const int BULLETLAYER = 28;
    public const int BULLETLAYER_FORCE = 26;
    public Vector3 moveDirection = new Vector3(1, 0, 0);
    public float moveSpeed = 1f;
    public float Damage = 10f;
    /// <summary>
    /// Damage multiplier against other bullets
    /// </summary>
    public float BulletDamageMultiplier = 1f;
    /// <summary>
    /// Lifetime in fixed update steps
    /// </summary>
    public float Lifetime = 100f;
    /// <summary>
    /// Initial health
    /// </summary>
    public float Health = 10f;

    public float angularSpeed;
    public Vector3 angularDirection;

    public ElementType Type;

    float power = 1;

    /// <summary>
    /// Every set passes the new value to each registered power effect. Because some effects
    /// multiply the bullet's stats, setting Power again compounds them.
    /// </summary>
    public float Power
    {
        set
        {
            power = value;
            foreach (IBulletPower powereffect in powereffects)
            {
                if (powereffect != null)
                {
                    powereffect.UpdatePower(power);
                }
            }
        }
        get
        {
            return power;
        }
    }

    /// <summary>
    /// Decremented once per FixedUpdate; when it is zero or below, the bullet is expired and Hit
    /// ignores contacts.
    /// </summary>
    public float currentLifetime;

    public float ImpactEffectScale = 1;
    public BulletContainer Container;
    [HideInInspector]
    public Vector3 movement;
    [HideInInspector]
    public Vector3 additionalmovement;

    [HideInInspector]
    public bool OrbitsOrigin;
    [HideInInspector]
    public int Force;
    [HideInInspector]
    public bool FollowOrigin;
    [HideInInspector]
    public GameobjectData Origin;
    public GameobjectData Owner;
    public ParticleSystem _ImpactEffect;
    public ParticleSystem _ExpirationEffect;
    [HideInInspector]
    public GameobjectData _ObjectData;
    public IBulletBehavior _ForkBehavior;

    protected Rigidbody2D _RigidBody2D;

    protected Rigidbody _RigidBody;

    protected Collider[] _Colliders;

    void Start()
    {
        _ObjectData = GetComponent<GameobjectData>();
        _ObjectData.DestroyOnDeath = false;
        _RigidBody2D = GetComponent<Rigidbody2D>();
        _RigidBody = GetComponent<Rigidbody>();

        if (_ExpirationEffect)
        {
            // Moving the effect under a shared root means disabling the bullet does not deactivate
            // it, so it can finish playing where the bullet expired; for the same reason,
            // OnDestroy removes it explicitly.
            _ExpirationEffect.transform.SetParent(BulletPoolmanager.getSingleton.expirationroot.transform);
        }
    }

    void Awake()
    {
        // Gathered once so SetLayer can relayer every collider on this object and its children.
        _Colliders = GetComponentsInChildren<Collider>();
    }

    bool init = false;
    bool expired = false;
    private void OnTriggerStay2D(Collider2D col)
    {
        // Trigger colliders are skipped unless they belong to a bullet. Stay callbacks repeat
        // every physics step, so Hit can deal damage on each step until the lifetime ends.
        if (col.isTrigger && !col.GetComponent<BulletScript>())
        {
            return;
        }
        Hit(col.gameObject);
    }
    private void OnTriggerStay(Collider col)
    {
        if (col.isTrigger && !col.GetComponent<BulletScript>())
        {
            return;
        }
        Hit(col.gameObject);
    }

    public void Hit(GameObject col)
    {
        // Expired bullets, including those ended by ImpactBehaviour, ignore further contacts.
        if (currentLifetime <= 0)
        {
            return;
        }

        //Never hit own objects
        var otherData = col.gameObject.GetComponentInParent<GameobjectData>();
        if (Owner && otherData == Owner)
        {
            return;
        }

        if (otherData != null)
        {
            var bullet = otherData.GetComponent<BulletScript>();
            if (bullet)
            {
                //Dont hit bullets of the same owner
                if (bullet.Owner == Owner)
                {
                    return;
                }
                //Apply bullet damage multiplier against bullets
                otherData.DoDamage(Damage * BulletDamageMultiplier, Origin, Type, null);
            }
            else
            {
                otherData.DoDamage(Damage, Origin, Type, null);
            }
            // A new effect instance is created on every damaging hit and takes this bullet's
            // position, rotation and layer.
            if (_ImpactEffect)
            {
                var impactEffect = Instantiate(_ImpactEffect, gameObject.transform.position, transform.rotation);
                impactEffect.transform.localScale = Vector3.one * ImpactEffectScale;
                impactEffect.gameObject.layer = gameObject.layer;
                impactEffect.Play();
            }
        }
        // Runs even for objects without GameobjectData, such as walls, so subclasses can end the
        // bullet on scenery.
        OnBulletImpact?.Invoke(col.gameObject);
        ImpactBehaviour(col.gameObject);
    }

    protected virtual void ImpactBehaviour(GameObject collidedobj)
    {
    }


    Vector3 OriginMoveDifference;
    Vector3 OldOriginPosition;

    void FixedUpdate()
    {
        if (init)
        {
            // The first step after a reset records the origin's position, so FollowOrigin measures
            // motion from there and not from a previous life.
            init = false;
            OriginMoveDifference = new Vector3(0, 0, 0);
            if (Origin)
            {
                OldOriginPosition = Origin.transform.position;
            }
        }
        // With Lifetime 100, the bullet expires on the 100th fixed step after its reset.
        currentLifetime--;
        //Bullet destroy
        if (currentLifetime <= 0)
        {
            _ObjectData.Health = 0;

            // The flag limits the expiration effect to one play per life; ResetBulletParameters
            // clears it.
            if (!expired)
            {
                expired = true;
                if (_ExpirationEffect)
                {
                    _ExpirationEffect.transform.position = transform.position;
                    _ExpirationEffect.transform.rotation = transform.rotation;
                    _ExpirationEffect.transform.localScale = transform.lossyScale;
                    _ExpirationEffect.Play();
                }
            }
        }

        // moveDirection is local and turned into world space; for example, (1, 0, 0) at moveSpeed
        // 1 moves 0.01 units per step along the bullet's local x.
        movement = transform.TransformDirection(moveDirection) * (moveSpeed / 100) + additionalmovement;

        if (FollowOrigin && Origin)
        {
            OriginMoveDifference = (OldOriginPosition - Origin.transform.position);
            // Adds the origin's movement for this step; if the origin moved +0.2 on x, the bullet
            // is carried the same 0.2.
            movement += OriginMoveDifference * -1;
            OldOriginPosition = Origin.transform.position;
        }

        // Subclass movement runs after movement is complete for this step, and the fork behavior
        // runs after that.
        BulletMovement();

        if (_ForkBehavior != null)
        {
            _ForkBehavior.ProcessBehavior(this);
        }
    }

    public virtual void BulletMovement()
    {

    }
    private void OnDisable()
    {
        if (_ForkBehavior != null)
        {
            _ForkBehavior.OnBulletDisableBehavior(this);
        }
        // Clearing the references stops a pooled bullet from holding on to old objects; the bullet
        // then joins Container's queue, so Container must be set.
        Origin = null;
        Owner = null;
        Container.InactiveBulletList.Enqueue(this);
    }

    private void OnDestroy()
    {
        if (_ExpirationEffect)
        {
            Destroy(_ExpirationEffect.gameObject);
        }
    }

    /// <summary>
    /// Copies the template's stats in order. Power = 1 then runs the power effects on the copied
    /// values, and only after that is the result written into GameobjectData's health. Velocities
    /// and fork behavior are reset, OnBulletReset subscribers run, and the subclass's
    /// ResetVariables runs last. Owner, Container, Force and BulletDamageMultiplier are not copied
    /// from the template.
    /// </summary>
    public void ResetBulletParameters(BulletScript TemplateBullet)
    {
        init = true;
        expired = false;

        transform.localScale = TemplateBullet.transform.localScale;
        Origin = TemplateBullet.Origin;
        moveDirection = TemplateBullet.moveDirection;
        moveSpeed = TemplateBullet.moveSpeed;
        additionalmovement = Vector3.zero;
        angularSpeed = TemplateBullet.angularSpeed;
        angularDirection = TemplateBullet.angularDirection;
        Health = TemplateBullet.Health;
        Damage = TemplateBullet.Damage;
        Type = TemplateBullet.Type;
        Lifetime = TemplateBullet.Lifetime;
        currentLifetime = Lifetime;
        OrbitsOrigin = TemplateBullet.OrbitsOrigin;
        FollowOrigin = TemplateBullet.FollowOrigin;
        ImpactEffectScale = TemplateBullet.ImpactEffectScale;
        // For example, a template Health of 10 with a BulletPowerHealth of HealthFactor 1 becomes
        // 20 here, and that 20 becomes the object's health and max health.
        Power = 1;

        if (!_ObjectData)
        {
            _ObjectData = GetComponent<GameobjectData>();
        }
        _ObjectData.Health = Health;
        _ObjectData.MaxHealth = Health;
        if (_RigidBody)
        {
            _RigidBody.velocity = Vector3.zero;
            _RigidBody.angularVelocity = Vector3.zero;
        }

        // Ensures the FixedUpdate fork call has a behavior after every reset.
        _ForkBehavior = EmptyBulletBehavior.Instance;

        OnBulletReset?.Invoke();
        ResetVariables();
    }

    protected virtual void ResetVariables()
    {

    }

    /// <summary>
    /// Takes a bullet from the pool at this bullet's position plus a world-space offset and at its
    /// rotation. The new bullet gets this bullet's scale, owner, origin and layer, so it counts as
    /// friendly to the same side.
    /// </summary>
    public BulletScript _LaunchBullet(Vector3 offset, BulletScript template)
    {
        BulletScript nextbullet = BulletPoolmanager.getSingleton.GenerateBullet(template, transform.position + offset, transform.rotation);

        nextbullet.transform.localScale = transform.localScale;
        nextbullet.Owner = Owner;
        nextbullet.Origin = Origin;
        nextbullet.SetLayer(gameObject.layer);

        return nextbullet;
    }

    /// <summary>
    /// Relayers every collider gathered in Awake, which changes how FriendFoeDifference and
    /// layer-based collision treat the bullet.
    /// </summary>
    public void SetLayer(int layer)
    {
        gameObject.layer = layer;
        for (int i = 0; i < _Colliders.Length; i++)
        {
            _Colliders[i].gameObject.layer = layer;
        }
    }
}
