/*
 * Drains mana while active. It hooks the ship's regeneration calculation, and on each pass it
 * subtracts ManaCost from the target's mana while IsActive. It then turns itself off once mana is
 * zero or below. Activation raises OnStartCharging and deactivation raises OnStopCharging.
 */
using UnityEngine;
using UnityEngine.Events;

public class BasicCharging : BasicAbility
{
    public UnityEvent OnStartCharging;
    public UnityEvent OnStopCharging;

    public float ManaCost = 1;
    public bool IsActive;
    private Transform root;

    private void Start()
    {
        if (!gameObject.GetComponentInParent<ShipController>())
        {
            return;
        }

        root = gameObject.GetComponentInParent<ShipController>().transform;

        root.GetComponent<GameobjectData>().OnRegenerationCalculation += GameobjectData_OnRegenerationCalculation;

        OnStopCharging?.Invoke();
    }

    

    private void GameobjectData_OnRegenerationCalculation(RegenerationCalculationEventArgs obj)
    {
        if (IsActive)
        {
            obj.Target.Mana -= ManaCost;
        }

        // Checked even when inactive, so OnStopCharging fires on any regeneration pass with no
        // mana.
        if (obj.Target.Mana <= 0)
        {
            DeactivateAbility();
        }
    }

    public override void ActivateAbility()
    {
        // A disabled component refuses activation, and OnDisable also deactivates it.
        if (!enabled)
        {
            return;
        }

        IsActive = true;

        OnStartCharging?.Invoke();
    }

    public override void DeactivateAbility()
    {
        IsActive = false;

        OnStopCharging?.Invoke();
    }

    private void OnDisable()
    {
        DeactivateAbility();
    }

    private void OnDestroy()
    {
        // Unhooks only in play mode, to match the subscription made in Start.
        if (Application.isPlaying)
        {
            if (root)
            {
                root.GetComponent<GameobjectData>().OnRegenerationCalculation -= GameobjectData_OnRegenerationCalculation;
            }
        }
    }
}
