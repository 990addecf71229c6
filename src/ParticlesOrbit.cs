using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticlesOrbit : ParticleExtension
{
    public float RotationForce_Min = -1;
    public float RotationForce_Max = 1;
    public Vector3 EulerRotation = new Vector3(0, 0, 90);
    public bool AsForce;

    /// <summary>
    /// The Behavior of the particles in the Particle Array.
    /// </summary>
    public override void ParticleBehavior(ParticleSystem.Particle[] particles)
    {
        // COnvert from 0-100 to 0-1
        float min = (RotationForce_Min / 100);
        // Dividing by 100 turns the default range of -1 to 1 into -0.01 to 0.01 per pass.
        float max = (RotationForce_Max / 100);

        // Add the position of the object to the partiles
        Vector3 positionoffset = transform.position;

        // if the system is set to local space do not offset
        if (system.simulationSpace == ParticleSystemSimulationSpace.Local)
            positionoffset = new Vector3();

        // Convert angles to Quaternion
        Quaternion quaternion = Quaternion.Euler(new Vector3(EulerRotation.x, EulerRotation.y, EulerRotation.z));


        // AsForce adds to velocity, so pushes build up over time. Otherwise each pass moves the
        // position once.
        if (AsForce)
        {
            // Iterate over particles
            for (int i = 0; i < particles.Length; i++)
            {
                // Calculate direction
                Vector3 direction = (particles[i].position - positionoffset).normalized;

                // apply rotation
                Vector3 VectorResult = quaternion * direction;

                // Apply particle Direction & Move by Power over a random range
                particles[i].velocity += VectorResult * Random.Range(min, max);
            }
            return;
        }
        // Iterate over particles
        for (int i = 0; i < particles.Length; i++)
        {
            // Calculate direction
            Vector3 direction = (particles[i].position - positionoffset).normalized;

            // apply rotation
            Vector3 VectorResult = quaternion * direction;

            // Apply particle Direction & Move by Power over a random range
            particles[i].position += VectorResult * Random.Range(min, max);
        }
    }
}
