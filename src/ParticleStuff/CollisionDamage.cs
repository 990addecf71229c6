/*
 * On each physics frame of contact, entering or staying, damages this object's GameobjectData and,
 * when BiDirectional, the other's, then plays the effect and sound at the first contact point;
 * while two bodies touch, damage thus repeats every step.
 */
using UnityEngine;

public class CollisionDamage : MonoBehaviour
{
    [Tooltip("Damage I get when colliding with something.")]
    public float Damage = 3;
    public bool BiDirectional;
    [Tooltip("Damage the enemy recieves by colliding with me.")]
    public float BiDirectionalDamage = 3;
    public RandomPitch CollisionSound;
    public ParticleSystem CollisionEffect;
    public int CollisionEffectEmissionRate = 3;
    public ElementType Type = ElementType.Physical;

    private void OnCollisionEnter(Collision collision)
    {
        ApplyDamage(collision.collider, collision.contacts[0].point);
    }

    private void OnCollisionStay(Collision collision)
    {
        ApplyDamage(collision.collider, collision.contacts[0].point);
    }

    public void ApplyDamage(Collider other, Vector3 contact)
    {
        // An IgnoreCollisionDamage on the other collider or its parents skips damage, effect and
        // sound alike.
        if (other.GetComponentInParent<IgnoreCollisionDamage>())
            return;

        GameobjectData objectdata = GetComponent<GameobjectData>();
        GameobjectData temp_data = other.transform.GetComponentInParent<GameobjectData>();
        // Without its own GameobjectData this object takes nothing; the other's, passed as source,
        // may be null.
        if (objectdata)
            objectdata.DoDamage(Damage, temp_data, Type);
        if (BiDirectional && temp_data)
            temp_data.DoDamage(BiDirectionalDamage, objectdata, Type);

        if (CollisionEffect)
        {
            CollisionEffect.transform.position = contact;
            CollisionEffect.Emit(CollisionEffectEmissionRate);
        }

        if (CollisionSound)
        {
            CollisionSound._PlayPitched();
        }
    }
}
