/*
 * Each physics step casts a ray from this object toward every target and damages the target only
 * when the first collider hit on CollisionMask belongs to it, so anything in between blocks the
 * damage. The per-axis flags copy the target's coordinate into the ray's start; with Y set, for
 * example, the ray runs level at the target's height. Damage is applied once per fixed step with
 * no origin. A debug line shows green for a hit, yellow when the ray is blocked and red when
 * nothing is struck.
 */
using UnityEngine;

public class DamageRaycaster : MonoBehaviour
{
    public GameobjectData[] Targets;
    public ParticleSystem ImpactEffect;
    public ElementType DamageType;
    public float Damage;
    public LayerMask CollisionMask;
    public bool UseTargetAsOriginX;
    public bool UseTargetAsOriginY;
    public bool UseTargetAsOriginZ;



    void FixedUpdate()
    {
        foreach(var target in Targets)
        {
            if (target == null || target.gameObject == null)
            {
                continue;
            }

            Vector3 origin = transform.position;
            Vector3 victim = target.gameObject.transform.position;

            if(UseTargetAsOriginX)
            {
                origin.x = victim.x;
            }
            if(UseTargetAsOriginY)
            {
                origin.y = victim.y;
            }
            if(UseTargetAsOriginZ)
            {
                origin.z = victim.z;
            }

            Vector3 direction = (victim - origin).normalized;
            float distance = Vector3.Distance(origin, victim);

            bool hit = false;
            Color color = Color.red;
            if (Physics.Raycast(origin, direction, out var hitInfo, distance, CollisionMask))
            {
                GameobjectData hitData = hitInfo.collider.gameObject.GetComponentInParent<GameobjectData>();
                if(hitData != null && hitData == target)
                {
                    if (ImpactEffect != null)
                    {
                        ImpactEffect.transform.position = hitInfo.point;
                        // hit is only set when ImpactEffect exists, so the Play branch below never
                        // touches a missing effect.
                        hit = true;
                    }

                    target.DoDamage(Damage, null, DamageType);
                    color = Color.green;
                }
                else
                {
                    color = Color.yellow;
                }

                Debug.DrawLine(origin, hitInfo.point, color, 0.1f);
            }
            else
            {
                Debug.DrawLine(origin, origin + (direction * distance), color, 0.1f);
            }

            // One effect serves all targets, so its playing state after the loop follows the last
            // target checked.
            if (hit)
            {
                if (!ImpactEffect.isPlaying)
                {
                    ImpactEffect.Play();
                }
            }
            else
            {
                if (ImpactEffect != null && ImpactEffect.isPlaying)
                {
                    ImpactEffect.Stop();
                }
            }
        }
    }

    private void OnDisable()
    {
        if (ImpactEffect != null && ImpactEffect.isPlaying)
        {
            ImpactEffect.Stop();
        }
    }
}
