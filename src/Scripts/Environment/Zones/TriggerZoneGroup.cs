/*
 * Switches all TriggerZones below this object on or off as a group, optionally starting or
 * stopping child particle systems as well. Enabling plays particles at once and enables the zones
 * after ActivationDelay seconds. Disabling cancels a pending activation, disables the zones and
 * stops the particles.
 */
using UnityEngine;

public class TriggerZoneGroup : MonoBehaviour
{
    public bool AffectParticles = true;
    public float ActivationDelay = 0.2f;

    public void _EnableGroup()
    {
        if (AffectParticles)
        {
            // Without the includeInactive argument, inactive objects are skipped; components on
            // this object itself are included.
            ParticleSystem[] particles = this.GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Play();
            }
        }

        // Invoke finds the method by its name string, so renaming activate needs this string and
        // the CancelInvoke call changed too.
        Invoke("activate", ActivationDelay);
    }

    void activate()
    {
        TriggerZone[] zones = this.GetComponentsInChildren<TriggerZone>();

        for (int i = 0; i < zones.Length; i++)
        {
            zones[i].enabled = true;
        }
    }

    public void _DisableGroup()
    {
        CancelInvoke("activate"); // an enable still waiting for its delay
        TriggerZone[] zones = this.GetComponentsInChildren<TriggerZone>();

        for (int i = 0; i < zones.Length; i++)
        {
            zones[i].enabled = false;
        }

        if (AffectParticles)
        {
            ParticleSystem[] particles = this.GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].Stop();
            }
        }
    }
}
