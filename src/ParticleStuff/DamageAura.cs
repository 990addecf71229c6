/*
 * Deals a fixed Damage to any object whose hit collider, or a parent of it, carries
 * GameobjectData, whenever this object's collider touches it or stays inside its trigger. Each hit
 * can also move the shared CollisionEffect to the victim and emit a burst, and play a pitched
 * sound.
 */
using UnityEngine;

public class DamageAura : MonoBehaviour
{
    [Tooltip("Damage the enemy recieves by colliding with me.")]
    public float Damage = 3;
    public RandomPitch CollisionSound;
    public ParticleSystem CollisionEffect;
    public int CollisionEffectEmissionRate = 3;
    public ElementType DamageType = ElementType.Physical;

    GameobjectData objectdata;
    void Awake()
    {
        objectdata = GetComponent<GameobjectData>();
    }

    /// <summary>
    /// Enter and stay both apply the full Damage, so a lasting contact is hit on its first physics
    /// step and again on every step it continues, with no scaling by time.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        ApplyDamage(collision.collider, collision.contacts[0].thisCollider);
    }

    private void OnCollisionStay(Collision collision)
    {
        ApplyDamage(collision.collider, collision.contacts[0].thisCollider);
    }

    private void OnTriggerStay(Collider collision)
    {
        ApplyDamage(collision.GetComponent<Collider>(), collision);
    }

    public void ApplyDamage(Collider other, Collider current)
    {

        GameobjectData otherData = other.transform.GetComponentInParent<GameobjectData>();
        if (otherData != null)
        {
            otherData.DoDamage(Damage, objectdata, DamageType);
            if (CollisionEffect)
            {
                CollisionEffect.transform.position = other.transform.position;
                CollisionEffect.Emit(CollisionEffectEmissionRate);
            }

            if (CollisionSound)
            {
                CollisionSound._PlayPitched();
            }
        }
    }
}
