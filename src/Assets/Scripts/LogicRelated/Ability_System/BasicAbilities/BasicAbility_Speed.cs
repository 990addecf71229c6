/*
 * Scales visual effects with the ship's speed while the component is active. Each fixed step maps
 * the speed's magnitude into 0 to 1 between ActivationVelocity and ReferenceVelocity. It applies
 * that value to every data scaler and to each particle system's emission, relative to the rate
 * captured at Start. Rising above ActivationVelocity raises OnActivated at once. Falling below it
 * raises OnDeactivated only after DeactivationDelay seconds, and only if the ship is still slow
 * then.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class BasicAbility_Speed : MonoBehaviour
{
    /// <summary>
    /// Public, but replaced in Start by the nearest ShipController among the parents.
    /// </summary>
    public ShipController root;

    public ProceduralDataScaler[] DataScalers = new ProceduralDataScaler[0];

    public ParticleSystemSpeedEmission[] ParticleSystems = new ParticleSystemSpeedEmission[0];

    /// <summary>
    /// Seconds to wait after dropping below ActivationVelocity before checking again and raising
    /// OnDeactivated.
    /// </summary>
    public float DeactivationDelay = 5f;

    public Vector3 CurrentSpeed;

    public float Velocity;
    public float ActivationVelocity;
    public float ReferenceVelocity;
    public bool IsActive;
    public bool IsSpeeding;

    public UnityEvent OnActivated;
    public UnityEvent OnDeactivated;

    /// <summary>
    /// Pending delayed deactivation; it is null when none is running, which keeps at most one
    /// started.
    /// </summary>
    private Coroutine deactivationCoroutine;

    [System.Serializable]
    public class ParticleSystemSpeedEmission
    {
        public ParticleSystem particleSystem;
        public float EmissionRate;
    }

    private void Start()
    {
        root = gameObject.GetComponentInParent<ShipController>();

        for (int i = 0; i < ParticleSystems.Length; i++)
        {
            var emission = ParticleSystems[i].particleSystem.emission;

            // Stores the authored rate so that later scaling multiplies the base, not the previous
            // result.
            ParticleSystems[i].EmissionRate = emission.rateOverTimeMultiplier;
        }

        // Starts inactive, which stops the particles and raises OnDeactivated.
        Deactivate();
    }

    private void FixedUpdate()
    {
        if (!IsActive) return;

        CurrentSpeed = root.currentspeed;

        Velocity = CurrentSpeed.magnitude;

        var value = CalculateValue();

        for (int i = 0; i < DataScalers.Length; i++)
        {
            DataScalers[i].SetScale(value);
        }

        for (int i = 0; i < ParticleSystems.Length; i++)
        {
            var emission = ParticleSystems[i].particleSystem.emission;

            emission.rateOverTimeMultiplier = ParticleSystems[i].EmissionRate * value;
        }

        // Handle speedup
        if (Velocity > ActivationVelocity)
        {
            if (!IsSpeeding)
            {
                IsSpeeding = true;

                OnActivated?.Invoke();

                // Stop any deactivation coroutine if ship speeds up again
                if (deactivationCoroutine != null)
                {
                    StopCoroutine(deactivationCoroutine);

                    deactivationCoroutine = null;
                }
            }
        }
        else
        {
            // Ship is below activation speed
            if (IsSpeeding && deactivationCoroutine == null)
            {
                // Start coroutine to delay deactivation
                deactivationCoroutine = StartCoroutine(DelayedDeactivation(DeactivationDelay));
            }
        }
    }

    private IEnumerator DelayedDeactivation(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Double-check ship is still below threshold
        if (Velocity <= ActivationVelocity)
        {
            IsSpeeding = false;

            OnDeactivated?.Invoke();
        }


        deactivationCoroutine = null;
    }

    public float CalculateValue()
    {
        if (Velocity <= ActivationVelocity)
        {
            return 0f;
        }

        if (Velocity >= ReferenceVelocity)
        {
            return 1f;
        }

        // Example: activation 10, reference 30 and velocity 25 give (25-10)/(30-10) = 0.75.
        return (Velocity - ActivationVelocity) / (ReferenceVelocity - ActivationVelocity);
    }

    public void Activate()
    {
        IsActive = true;

        for (int i = 0; i < ParticleSystems.Length; i++)
        {
            var emission = ParticleSystems[i].particleSystem.emission;

            emission.rateOverDistanceMultiplier = 0;

            ParticleSystems[i].particleSystem.Play();
        }
    }

    public void Deactivate()
    {
        IsActive = false;

        for (int i = 0; i < ParticleSystems.Length; i++)
        {
            var emission = ParticleSystems[i].particleSystem.emission;

            emission.rateOverDistanceMultiplier = 0;

            ParticleSystems[i].particleSystem.Stop();
        }

        IsSpeeding = false;

        OnDeactivated?.Invoke();
    }

}
