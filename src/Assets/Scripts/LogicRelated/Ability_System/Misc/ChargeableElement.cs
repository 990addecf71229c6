/*
 * Accumulates charge time toward ChargeTime and reports progress, completion, abort and reset
 * through events; once Finished, it stays finished until Reset.
 */
using UnityEngine;
using UnityEngine.Events;

public class ChargeableElement : MonoBehaviour
{
    public ProceduralDataScaler[] Scalers;
    public float ManaCost;
    public float ChargeTime;

    public float CurrentCharge;

    public bool Finished;

    public bool ResetChargeOnAbort;

    public UnityEvent OnFinishedCharging;
    public UnityEvent OnAbortCharging;
    public UnityEvent OnCharging;
    public UnityEvent OnReset;

    public void AddCharge(float deltaTime) 
    {
        CurrentCharge += deltaTime;

        // Clamping makes the exact equality below hold once charge reaches or passes ChargeTime; a
        // ChargeTime of zero finishes on the first call.
        CurrentCharge = Mathf.Min(ChargeTime, CurrentCharge);

        OnCharging?.Invoke();

        if (CurrentCharge.Equals(ChargeTime))
        {
            Finished = true;
            OnFinishedCharging?.Invoke();

            // Charge is cleared on finishing, so Finished, not CurrentCharge, records completion.
            CurrentCharge = 0;
        }
    }

    public void AbortCharge()
    {
        if (ResetChargeOnAbort)
        {
            CurrentCharge = 0;
        }

        OnAbortCharging?.Invoke();
    }

    public void Reset()
    {
        Finished = false;
        CurrentCharge = 0;
        OnReset?.Invoke();
    }

}
