/*
 * Holds an integer that can be added to, subtracted from or set. After every change, at Start and
 * when the target moves, it compares the value with TargetValue and fires the matching events.
 */
using UnityEngine;
using UnityEngine.Events;

public class Counter : MonoBehaviour
{
    public UnityEvent OnExact;
    public UnityEvent OnBigger;
    public UnityEvent OnLesser;
    public UnityEvent OnNotExact;
    public int InitialValue;

    public int CurrentValue;
    public int TargetValue;

    void Start()
    {
        CurrentValue = InitialValue;
        Check();
    }

    public void Add(int Amount)
    {
        CurrentValue += Amount;
        Check();
    }

    public void Subtract(int Amount)
    {
        CurrentValue -= Amount;
        Check();
    }

    public void SetValue(int Amount)
    {
        CurrentValue = Amount;
        Check();
    }

    public void ChangeTargetValue(int Value)
    {
        TargetValue = Value;
        Check();
    }

    private void Check()
    {
        // Each check fires either OnExact alone, or OnNotExact followed by OnBigger or OnLesser;
        // current 5 with target 3 fires OnNotExact then OnBigger.
        if (CurrentValue == TargetValue)
        {
            OnExact.Invoke();
        }
        else
        {
            OnNotExact.Invoke();
        }

        if (CurrentValue > TargetValue)
        {
            OnBigger.Invoke();
        }

        if (CurrentValue < TargetValue)
        {
            OnLesser.Invoke();
        }
    }
}
