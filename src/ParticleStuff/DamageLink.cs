/*
 * Passes every damage calculation on Origin to each receiver in the list, so the linked objects
 * take the same hit. Origin falls back to this object's GameobjectData when unset.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageLink : MonoBehaviour
{
    public GameobjectData Origin;
    public List<GameobjectData> Reciever = new List<GameobjectData>();

    void Start()
    {
        if(Origin == null)
        {
            Origin = GetComponent<GameobjectData>();
        }

        Origin.OnDamageCalculation += Origin_OnDamageCalculation;
    }

    private void Origin_OnDamageCalculation(DamageCalculationEventArgs obj)
    {
        for (int i = 0; i < Reciever.Count; i++)
        {
            Reciever[i].DoDamage(obj.Damage, obj.Origin,obj.Type, Origin.gameObject);
        }
    }

    void OnDestroy()
    {
        Origin.OnDamageCalculation -= Origin_OnDamageCalculation;
    }
}
