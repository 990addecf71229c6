/*
 * Pushes bullets inside the zone on each stay call, either along Direction or radially from the
 * zone's centre when Spherical. The owner's own objects are skipped.
 */
using UnityEngine;

public class BulletForceZone : TriggerZone, IOwnable
{
    public float Force;
    public Vector3 Direction;

    public bool Spherical;
    public bool NoEscape;
    public float NoEscapeZone;

    public GameobjectData Owner { get; set; }

    private void Start()
    {
        AllowTriggers = true;
    }
    protected override void ZoneStay(GameObject other)
    {
        if (Owner)
        {
            foreach (var item in other.GetComponentsInParent<GameobjectData>())
            {
                if (item == Owner) { return; }
            }

        }

        // Objects without a BulletScript above them are ignored; the Rigidbody is then looked up
        // above the bullet's GameobjectData.
        if (!other.GetComponentInParent<BulletScript>()) return;
        GameobjectData data = other.GetComponentInParent<GameobjectData>();
        if (data)
        {
            Rigidbody rb = data.GetComponentInParent<Rigidbody>();
            if (rb)
            {
                if (Spherical)
                {
                    // The vector points from the zone's centre to the body, so a positive Force
                    // pushes outward and a negative one pulls inward.
                    Vector3 forceDirection = rb.transform.position - transform.position;

                    if (NoEscape)
                    {

                        // Closer than NoEscapeZone, the body is stopped and placed at the centre.
                        // Farther away, it gets the same radial force as without NoEscape.
                        if (forceDirection.magnitude < NoEscapeZone)
                        {
                            rb.velocity = Vector3.zero;
                            rb.transform.position = transform.position;

                            return;
                        }
                        else
                        {
                            rb.AddForce(forceDirection.normalized * Force);
                            return;
                        }
                    }

                    rb.AddForce(forceDirection.normalized * Force);
                    return;
                }

                // Direction is used in world space and normalized, so its length does not matter
                // and a zero vector gives no force.
                rb.AddForce(Direction.normalized * Force);
            }
        }
    }
}
