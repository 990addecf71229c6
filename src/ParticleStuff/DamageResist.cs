/*
 * Keeps one resistance percentage per ElementType on an object and cuts incoming damage of that
 * type by it during GameobjectData's damage calculation. Enabling rebuilds the list at zero for
 * every element and subscribes. The static helpers find or add the component on a target and
 * change its values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public struct ElementResistance
{
    public ElementType Type;
    public float Value;
    public float MaxValue;

    public ElementResistance(ElementType type, float value)
    {
        this.Type = type;
        this.Value = value;
        // MaxValue 75 caps a resist at 75 percent; there is no lower bound, so a negative value
        // raises damage instead.
        this.MaxValue = 75;
    }
}


public class DamageResist : MonoBehaviour
{
    public List<ElementResistance> ResistList;

    GameobjectData _data;

    void OnEnable()
    {
        ResistList = new List<ElementResistance>();
        foreach (ElementType type in Enum.GetValues(typeof(ElementType)))
        {
            ResistList.Add(new ElementResistance(type, 0));
        }

        _data = GetComponent<GameobjectData>();
        _data.OnDamageCalculation += OnDamageCalculation;
    }

    void OnDamageCalculation(DamageCalculationEventArgs args)
    {
        float resist = GetResist(args.Type);
        // Example: Damage 8 with resist 25 becomes 8 - 8 * 0.25 = 6, while resist -50 would make
        // it 12.
        args.Damage -= args.Damage * (resist / 100);
    }

    public void AddResist(ElementType type, float value)
    {
        var resist = ResistList.Find(r => r.Type == type);
        // Find returns a copy of the struct, so the change only lands once UpdateResist writes it
        // back into the list.
        resist.Value += value;
        UpdateResist(resist);
    }

    public void SubtractResist(ElementType type, float value)
    {
        var resist = ResistList.Find(r => r.Type == type);
        resist.Value -= value;
        UpdateResist(resist);

    }

    public float GetResist(ElementType type)
    {
        var resist = ResistList.Find(r => r.Type == type);
        return resist.Value;
    }

    public void ResetResists()
    {
        for(int i = 0; i < ResistList.Count; i++) {
            // Each entry is replaced with a new struct, which also restores MaxValue to 75.
            ResistList[i] = new ElementResistance(ResistList[i].Type,0);
        }
    }

    void UpdateResist(ElementResistance updatedResist)
    {
        if(updatedResist.Value > updatedResist.MaxValue)
        {
            updatedResist.Value = updatedResist.MaxValue;
        }

        for (int i = 0; i < ResistList.Count; i++)
        {
            if(ResistList[i].Type == updatedResist.Type)
            {
                ResistList[i] = updatedResist;
                return;
            }
        }
    }

    public static void AddResist(ElementType type, GameobjectData data, float value)
    {
        DamageResist resist = data.GetComponent<DamageResist>();
        if (resist == null)
        {
            // AddComponent runs OnEnable at once on an active object, so the list exists before
            // the call below.
            resist = data.gameObject.AddComponent<DamageResist>();
        }
        resist.AddResist(type,value);
    }

    public static void RemoveResist(ElementType type, GameobjectData data, float value)
    {
        DamageResist resist = data.GetComponent<DamageResist>();
        if (resist == null)
        {
            resist = data.gameObject.AddComponent<DamageResist>();
        }
        resist.SubtractResist(type, value);
    }

    public static void ResetAllResists(GameobjectData data)
    {
        DamageResist resist = data.GetComponent<DamageResist>();
        if (resist == null)
        {
            resist = data.gameObject.AddComponent<DamageResist>();
        }
        resist.ResetResists();
    }
}
