/*
 * Deals damage for a projectile driven by a particle system. A collision is ignored when it hits
 * the owner's object or anything without a GameobjectData among its parents. Otherwise, each
 * collision event deals Damage credited to Origin and, when set, spawns an impact effect at the
 * contact point. Setting Power notifies each non-null power effect, but only when the value
 * actually changes, and disabling clears Owner and Origin.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletParticle : MonoBehaviour
{
    public ParticleSystem BulletParticleSystem;
    public List<IBulletPower> powereffects = new List<IBulletPower>();

    public float Damage=10;
    public float Lifetime=100;
    public float Health = 10;
    public ElementType Type;

    [HideInInspector]
    public GameobjectData Origin;
    public GameobjectData Owner;

    public float Power
    {
        get { return power; }
        set
        {
            if (!power.Equals(value))
            {
                power = value;
                for (int i = 0; i < powereffects.Count; i++)
                {
                    if (powereffects[i] != null)
                        powereffects[i].UpdatePower(power);
                }
            }
        }
    }

    float power=1;

    List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();

    public ParticleSystem _ImpactEffect;

    void OnParticleCollision(GameObject other)
    {
       Hit(other);
    }

    public void Hit(GameObject col)
    {
        if (Owner)
        {
            if (col.gameObject.GetComponentInParent<GameobjectData>() == Owner)
            {
                return;
            }

        }

        // The true argument makes the search include inactive parents.
        if (col.gameObject.GetComponentInParent<GameobjectData>(true) == null)
            return;

        BulletParticleSystem.GetCollisionEvents(col, collisionEvents);
        // Damage is dealt per event, so three contacts on one object deal Damage three times.
        for (int i = 0; i < collisionEvents.Count; i++)
        {
            var colevent = collisionEvents[i];
            col.gameObject.GetComponentInParent<GameobjectData>().DoDamage(Damage, Origin, Type, null);
            if (_ImpactEffect)
            {
                ParticleSystem impactEffect = Instantiate(_ImpactEffect, colevent.intersection, this.transform.rotation);
                // The impact effect copies the bullet's world scale and layer.
                impactEffect.transform.localScale = transform.lossyScale;
                impactEffect.gameObject.layer = this.gameObject.layer;
                impactEffect.Play();
            }
        }
    }

    private void OnDisable()
    {
        Origin = null;
        Owner = null;
    }
}
