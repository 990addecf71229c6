/*
 * Pushes each particle along the line from a centre point, the object's position plus Offset, by a
 * random amount per update. Positive values push outward and negative values pull inward. With
 * AsForce the push is added to velocity; otherwise the position moves directly.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticlesVortex : ParticleExtension
{
    public float Force_Min = -1;
    public float Force_Max = 1;
    public Vector3 Offset;

    public bool AsForce;
    public override void ParticleBehavior(ParticleSystem.Particle[] particles)
    {
        // Dividing by 100 means the default −1 to 1 gives per-update steps of −0.01 to 0.01.
        float power_Min = (Force_Min / 100f);
        float power_Max = (Force_Max / 100f);
        Vector3 closestPointOffset = transform.position;
        // In local simulation space, particle positions are relative to the system, so the centre
        // starts at zero rather than at the world position.
        if (system.main.simulationSpace == ParticleSystemSimulationSpace.Local)
            closestPointOffset = new Vector3();
        closestPointOffset += Offset;

        if (AsForce)
        {
            for (int i = 0; i < particles.Length; i++)
            {
                Vector3 dir = (particles[i].position - closestPointOffset).normalized;
                particles[i].velocity += dir * Random.Range(power_Min, power_Max);
            }
            return;
        }
        for (int i = 0; i < particles.Length; i++)
        {
            Vector3 dir = (particles[i].position - closestPointOffset).normalized;
            particles[i].position += dir * Random.Range(power_Min, power_Max);
        }
    }
}
