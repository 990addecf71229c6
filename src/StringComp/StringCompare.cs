/*
 * Compares a given string with TargetText using C#'s ordinal, case-sensitive equality and fires
 * OnCorrect on a match, otherwise OnNotCorrect.
 */
using UnityEngine;
using UnityEngine.Events;

public class StringCompare : MonoBehaviour
{
    public string TargetText;
    public UnityEvent OnCorrect;
    public UnityEvent OnNotCorrect;

    public void CheckString(string Value)
    {
        if(Value == TargetText)
        {
            OnCorrect.Invoke();
            return;
        }

        OnNotCorrect.Invoke();
    }
}
