/*
 * Multiplies a bullet's moveSpeed by ForceMultiplier when it enters and divides it back when it
 * leaves. The owner's own objects are skipped.
 */
using UnityEngine;

public class BulletSpeedZone : TriggerZone, IOwnable
{
    public float ForceMultiplier;

    public GameobjectData Owner { get; set; }

    private void Start()
    {
        AllowTriggers = true;
    }
    protected override void ZoneEnter(GameObject other)
    {
        if (Owner)
        {
            foreach (var item in other.GetComponentsInParent<GameobjectData>())
            {
                if (item == Owner) { return; }
            }

        }

        BulletScript script = other.GetComponentInParent<BulletScript>();

        if (!script) return;

        script.moveSpeed *= ForceMultiplier;
    }

    protected override void ZoneExit(GameObject other)
    {
        if (Owner)
        {
            foreach (var item in other.GetComponentsInParent<GameobjectData>())
            {
                if (item == Owner) { return; }
            }

        }

        BulletScript script = other.GetComponentInParent<BulletScript>();

        if (!script) return;

        // This reverses the entry change: with multiplier 2, speed goes from 10 to 20 on entry and
        // back to 10 on exit, for bullets that entered through this zone.
        script.moveSpeed *= 1 / ForceMultiplier;
    }
}
