/*
 * Sets the particle emission rate to Percentage of Emmision_Max, reapplied every frame and on each
 * gizmo redraw in the editor. For example, Emmision_Max 200 at Percentage 30 gives a rate of 60.
 * Add, Subtract and Set change Percentage, and the next Update applies it to the system.
 */
using UnityEngine;

public class ScreenEffect : MonoBehaviour
{
    [Range(0, 100)]
    public float Percentage = 30;
    public int Emmision_Max;
    public ParticleSystem attachedsystem;
    ParticleSystem.MinMaxCurve rate;
    // Start is called before the first frame update
    void Start()
    {
        attachedsystem = GetComponent<ParticleSystem>();
    }

    void OnDrawGizmosSelected()
    {
        attachedsystem = GetComponent<ParticleSystem>();
        if (attachedsystem)
        {
            rate = attachedsystem.emission.rate;
            // Percentage is a float, so the product is computed in floats; 7 at 50% gives 3.5
            // rather than an integer result.
            rate.constantMax = Emmision_Max * Percentage / 100;
            rate.constantMin = Emmision_Max * Percentage / 100;
            var em = attachedsystem.emission;
            em.rate = rate;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (attachedsystem)
        {
            rate = attachedsystem.emission.rate;
            rate.constantMax = Emmision_Max * Percentage / 100;
            rate.constantMin = Emmision_Max * Percentage / 100;
            var em = attachedsystem.emission;
            em.rate = rate;
        }
    }

    /// <summary>
    /// Percentage is not clamped here, so it can leave the slider's 0–100 range. The cached curve
    /// edited here is replaced at the next Update, which reads the rate back from the system.
    /// </summary>
    public void Add(int Value)
    {
        Percentage += Value;
        if (attachedsystem)
        {
            rate.constantMax = Emmision_Max * Percentage / 100;
        }
    }
    public void Subtract(int Value)
    {
        Percentage -= Value;
        if (attachedsystem)
        {
            rate.constantMax = Emmision_Max * Percentage / 100;
        }
    }
    public void Set(int Value)
    {
        Percentage = Value;
        if (attachedsystem)
        {
            rate.constantMax = Emmision_Max * Percentage / 100;
        }
    }
}
