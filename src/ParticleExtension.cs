/*
 * Base for particle effects that rewrite live particles about once per fixed time step. Update,
 * and the gizmo callback while the game is not playing, count timeLeft down by frame time and call
 * UpdateParticles when it runs out. UpdateParticles copies the particles out, lets the overridable
 * ParticleBehavior change them, and writes them back.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleExtension : MonoBehaviour
{
    public ParticleSystem system;
    public float timeLeft;

    void OnDrawGizmosSelected()
    {
        if (!Application.isPlaying)
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0)
            {
                timeLeft = Time.fixedDeltaTime;
                UpdateParticles();
            }
        }
    }

    private void Update()
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0)
        {
            timeLeft = Time.fixedDeltaTime;
            UpdateParticles();
        }
    }

    public void UpdateParticles()
    {
        if (!system)
        {
            system = GetComponent<ParticleSystem>();
        }
        // With emission off this returns early, so particles already alive are no longer changed.
        if (!system.emission.enabled)
            return;

        // The array is sized to the current count, so GetParticles fills every slot and
        // SetParticles writes back the same number.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[system.particleCount];

        system.GetParticles(particles);

        ParticleBehavior(particles);

        // Finally assign the modified particles back to the particle system.
        system.SetParticles(particles, particles.Length);
    }

    public virtual void ParticleBehavior(ParticleSystem.Particle[] Particles)
    {

    }
}
