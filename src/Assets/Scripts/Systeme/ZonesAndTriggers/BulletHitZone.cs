/*
 * Gives each entering bullet the nearest GameobjectData's object above this zone as its hit
 * target, then emits an impact effect at the closest point on the bullet's collider.
 */
using UnityEngine;

public class BulletHitZone : TriggerZone
{
    GameobjectData data;

    public ParticleSystem ImpactEffect;
    public int ImpactEmissionRate = 3;


    private void Start()
    {
        AllowTriggers = true;
        data = GetComponentInParent<GameobjectData>();
    }

    protected override void ZoneEnter(GameObject other)
    {

        // If Start found no GameobjectData, entering objects are ignored entirely.
        if (!data) return;
        BulletScript script = other.GetComponent<BulletScript>();
        if (script)script.Hit(data.gameObject);


        if (ImpactEffect)
        {
            ImpactEffect.transform.position = other.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position);
            ImpactEffect.Emit(ImpactEmissionRate);
        }
    }
}
