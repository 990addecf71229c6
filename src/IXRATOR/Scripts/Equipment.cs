/*
 * ScriptableObject that holds the player's equipped cores and spells between level loads.
 * GetEquipment loads the asset from Resources once, caches it in a static field, and replaces null
 * spell slots with empty BasicItem instances. Because of this, callers can always read Spell1 and
 * Spell2 without a null check. ResetEquipment restores the default cores and empties both spell
 * slots.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Equipment", menuName = "ScriptableObjects/Equipment", order = 1)]
public class Equipment : ScriptableObject
{
    static Equipment equipment;
    // Equipment is transferred between Level Load
    public static Equipment GetEquipment
    {
        get
        {
            // The asset is loaded only on first access and then reused for the session.
            if (equipment == null)
            {
                equipment = Resources.Load<Equipment>("Equipment");
            }

            // Empty spell slots become blank BasicItem instances rather than staying null.
            if(equipment.Spell1 == null)
            {
                equipment.Spell1 = CreateInstance<BasicItem>();
            }
            if (equipment.Spell2 == null)
            {
                equipment.Spell2 = CreateInstance<BasicItem>();
            }

            return equipment;
        }
    }

    public BasicItem DefaultMainCore;
    public BasicItem DefaultDefenseCore;

    public BasicItem MainCore;
    public BasicItem DefenseCore;
    public BasicItem Spell1;
    public BasicItem Spell2;

    internal void ResetEquipment()
    {
        // The cores go back to the defaults set on the asset; the spells get fresh blank items.
        MainCore = DefaultMainCore;
        DefenseCore = DefaultDefenseCore;
        Spell1 = CreateInstance<BasicItem>();
        Spell2 = CreateInstance<BasicItem>();
    }
}
