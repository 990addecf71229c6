/*
 * Pushes each object that has a GameobjectData and a Rigidbody above it on every stay call, either
 * along Direction or radially from the zone's centre. The owner's own objects are skipped.
 */
using UnityEngine;

public class ForceZone : TriggerZone, IOwnable
{
    public float Force;
    public Vector3 Direction;
    public Space CoordinateSpace;

    public bool Spherical;
    public bool NoEscape;
    public float NoEscapeZone;
    

    public GameobjectData Owner { get; set; }

    protected override void ZoneStay(GameObject other)
    {
        if (Owner)
        {
            foreach (var item in other.GetComponentsInParent<GameobjectData>())
            {
                if (item == Owner) { return; }
            }

        }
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
                        }else
                        {
                            rb.AddForce(forceDirection.normalized * Force);
                            return;
                        }
                    }

                    rb.AddForce(forceDirection.normalized * Force);
                    return;
                }

                // With Space.Self, Direction turns with the zone, so (0,0,1) pushes along the
                // zone's forward axis; otherwise it is used as a world direction.
                Vector3 forceDir = CoordinateSpace == Space.Self ?transform.TransformDirection(Direction) : Direction;

                rb.AddForce(forceDir.normalized * Force);
            }
        }
    }
}
