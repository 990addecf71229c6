/*
 * Keeps particle start size, lifetime and speed proportional to the object's world X scale. Start
 * stores the authored values once, and each physics tick multiplies the enabled ones by
 * lossyScale.x and their grow factors. For example, start size 1, scale 2 and GrowFactor_Size 1.5
 * give a size of 3.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleScaler : MonoBehaviour
{
    public float GrowFactor_Size = 1;
    public float GrowFactor_Lifetime = 1;
    public float GrowFactor_Speed = 1;
    public bool ParticleSize;
    public bool Lifetime;
    public bool StartSpeed;
    ParticleSystem system;

    float startSize;
    float startSpeed;
    float lifetime;

    void Start()
    {
        system = GetComponent<ParticleSystem>();
        startSize = system.startSize;
        startSpeed = system.startSpeed;
        lifetime = system.startLifetime;
    }

    public void FixedUpdate()
    {
        // The stored originals are always the base, so repeated ticks do not compound the scaling.
        float factor = transform.lossyScale.x;
        if (ParticleSize)
            system.startSize = (startSize * factor) * GrowFactor_Size;

        if (Lifetime)
            system.startLifetime = (lifetime * factor) * GrowFactor_Lifetime;

        if (StartSpeed)
            system.startSpeed = (startSpeed * factor) * GrowFactor_Speed;
    }
}
