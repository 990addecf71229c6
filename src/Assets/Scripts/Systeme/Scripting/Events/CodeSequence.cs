/*
 * Collects numbers one at a time and compares them with CorrectEntry. OnCorrect fires on a full
 * match. OnWrong fires once as many entries as code values have arrived without a match, and then
 * the entries are cleared. Entries start empty whenever the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CodeSequence : MonoBehaviour
{
    public int[] CorrectEntry;
    public List<int> entries;
    public UnityEvent OnCorrect;
    public UnityEvent OnWrong;


    [Header("Settings")]
    public bool UniqueValuesOnly;
    public bool ignoreOrder = true;



    public void AddValue(int Value)
    {

        int corr = 0;

        if (UniqueValuesOnly)
            if (entries.Contains(Value)) return;

        // After a correct code the list is left full, so the next value starts a fresh list.
        if (entries.Count >= CorrectEntry.Length) entries = new List<int>();

        entries.Add(Value);

        if (ignoreOrder)
        {
            List<int> sortedCorrectEntry = new();
            sortedCorrectEntry.AddRange(CorrectEntry);
            sortedCorrectEntry.Sort();
            // Entries are sorted in place, and both lists are then compared position by position:
            // entries 2,3,1 match code 3,1,2 once all three are in.
            entries.Sort();

            for (int i = 0; i < entries.Count; i++)
            {
                if (sortedCorrectEntry[i] == entries[i]) corr++;
            }
        }
        else
        {
            for (int i = 0; i < entries.Count; i++)
            {
                if (CorrectEntry[i] == entries[i]) corr++;
            }
        }

        if (corr == CorrectEntry.Length)
        {
            OnCorrect.Invoke();
            return;
        }

        if (entries.Count == CorrectEntry.Length)
        {
            OnWrong.Invoke();
            entries.Clear();
        }
    }

    void OnEnable()
    {
        entries = new List<int>();
    }
}
