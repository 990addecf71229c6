/*
 * Fires one of five inspector events chosen by Value (0 to 4), or every event from 0 up to Value.
 * Other events can set Value, add to it, or fire a branch once without changing it.
 */
using UnityEngine;
using UnityEngine.Events;

public class Brachner : MonoBehaviour
{
    public UnityEvent OnValue_0;
    public UnityEvent OnValue_1;
    public UnityEvent OnValue_2;
    public UnityEvent OnValue_3;
    public UnityEvent OnValue_4;

    [Range(0, 4)]
    public int Value;

    public void TriggerIt()
    {
        // A Value outside 0 to 4, which AddValue can produce despite the Range slider, matches no
        // case and fires nothing.
        switch (Value)
        {
            case 0:
                OnValue_0.Invoke();
                break;
            case 1:
                OnValue_1.Invoke();
                break;
            case 2:
                OnValue_2.Invoke();
                break;
            case 3:
                OnValue_3.Invoke();
                break;
            case 4:
                OnValue_4.Invoke();
                break;
        }


    }

    public void TriggerLesserEqual()
    {
        // For Value 2 this fires OnValue_0, OnValue_1 and OnValue_2 in that order; a negative
        // Value fires nothing.
        for (int n = 0; n <= Value; n++)
        {
            switch (n)
            {
                case 0:
                    OnValue_0.Invoke();
                    break;
                case 1:
                    OnValue_1.Invoke();
                    break;
                case 2:
                    OnValue_2.Invoke();
                    break;
                case 3:
                    OnValue_3.Invoke();
                    break;
                case 4:
                    OnValue_4.Invoke();
                    break;
            }
        }
    }

    public void TriggerBranch(int NR)
    {
        // Value is restored afterwards, so a one-off branch leaves the stored selection unchanged.
        int temp = Value;
        Value = NR;
        TriggerIt();
        Value = temp;
    }

    public void SetValue(int Value)
    {
        this.Value = Value;
    }

    public void AddValue(int Value)
    {
        this.Value += Value;
    }
}
