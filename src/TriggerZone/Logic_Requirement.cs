/*
 * Fires OnCorrectEvent when all five State flags exactly equal their ConditionRequirement
 * counterparts. A requirement of false therefore demands that the state be off, rather than
 * ignoring it. States are set by index through EnableState and DisableState, and indices outside 0
 * to 4 do nothing. TriggerIt checks on demand. With DoAutoCheck, a coroutine also checks every
 * CheckIntervall seconds while the component is enabled, firing on every check that matches.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Logic_Requirement : MonoBehaviour
{
    public UnityEvent OnCorrectEvent;

    public bool State_0;
    public bool State_1;
    public bool State_2;
    public bool State_3;
    public bool State_4;

    public bool ConditionRequirement_0;
    public bool ConditionRequirement_1;
    public bool ConditionRequirement_2;
    public bool ConditionRequirement_3;
    public bool ConditionRequirement_4;

    [Header("Misc Settings:")]
    public bool DoAutoCheck;
    public float CheckIntervall;

    Coroutine checkRoutine;

    public void TriggerIt()
    {
        // With all requirements false except ConditionRequirement_2, only State_2 on and the rest
        // off passes; any extra state set fails.
        if (State_0 != ConditionRequirement_0)
            return;

        if (State_1 != ConditionRequirement_1)
            return;

        if (State_2 != ConditionRequirement_2)
            return;

        if (State_3 != ConditionRequirement_3)
            return;

        if (State_4 != ConditionRequirement_4)
            return;

        OnCorrectEvent.Invoke();
    }

    public void EnableState(int State)
    {
        if (State == 0)
            State_0 = true;

        if (State == 1)
            State_1 = true;

        if (State == 2)
            State_2 = true;

        if (State == 3)
            State_3 = true;

        if (State == 4)
            State_4 = true;
    }

    public void DisableState(int State)
    {
        if (State == 0)
            State_0 = false;

        if (State == 1)
            State_1 = false;

        if (State == 2)
            State_2 = false;

        if (State == 3)
            State_3 = false;

        if (State == 4)
            State_4 = false;
    }

    void OnEnable()
    {
        // DoAutoCheck is read only here, so changing it later applies from the next enable.
        if (DoAutoCheck)
            checkRoutine = StartCoroutine(AutoCheckRoutine());
    }

    public IEnumerator AutoCheckRoutine()
    {
        while (true)
        {
            // A CheckIntervall of 0 still yields once, so the check runs about once per frame.
            yield return new WaitForSeconds(CheckIntervall);
            TriggerIt();
        }
    }

    void OnDisable()
    {
        if (checkRoutine != null)
            StopCoroutine(checkRoutine);

        checkRoutine = null;
    }
}
