/*
 * Moves a pickup effect toward a target, by default the current player. It destroys the effect on
 * arrival or when its life runs out, detaching its particles first so they can finish.
 */
using Sollevik.Core.Math;
using UnityEngine;

public class PickupEffect : MonoBehaviour
{
    public float Speed;
    /// <summary>
    /// Counted in physics steps, not seconds.
    /// </summary>
    public int LifeTime;
    public bool FollowTarget;
    public Transform target;

    void Start()
    {

    }

    private void FixedUpdate()
    {
        LifeTime--;
        if (LifeTime <= 0)
        {
            GetComponentInChildren<ParticleDetacher>().DetachParticles();
            Destroy(gameObject);
            return;
        }

        if (FollowTarget)
        {
            if (!target)
            {
                // The effect does not move on the step that picks up the target.
                target = Player._Current.transform;
                return;
            }


            // Speed is in units per physics step: 0.2 at 50 steps a second is 10 units a second.
            transform.position = Vector3.MoveTowards(transform.position, target.position, Speed);
            // Arrival is checked in the XY plane, within 0.1 units.
            if (MathUtilities.IsInRange((Vector2)transform.position, (Vector2)target.position, 0.1f))
            {
                GetComponentInChildren<ParticleDetacher>().DetachParticles();
                Destroy(gameObject);
            }
        }
    }
}
