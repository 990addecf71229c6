using System.Collections.Generic;
using UnityEngine;
using static ModifierEngine;

public partial class ModifierEngine : MonoBehaviour {

    /// <summary>
    /// This is assigned in Awake, and the last Awake wins. It is null for callers that run before
    /// any Awake.
    /// </summary>
    public static ModifierEngine Instance;


    public List<ModifierEntry> modifiers = new List<ModifierEntry>(); // List to hold modifiers and their probabilities
    public List<IModifierObjectElement> activeObjectModifiers = new List<IModifierObjectElement>(); // Active modifiers that are applied to objects
    public List<IModifierLevelElement> activeLevelModifiers = new List<IModifierLevelElement>(); // Active modifiers that are applied to levels


    /// <summary>
    /// Unity does not serialize interface-typed fields, so Modifier and LevelModifier come from
    /// AddModifier at runtime.
    /// </summary>
    [System.Serializable]
    public class ModifierEntry {
        public string Name;
        public string Description;
        public float Probability = 0;
        public IModifierObjectElement Modifier;
        public IModifierLevelElement LevelModifier;
    }



    /// <summary>
    /// Entries are matched by reference. Re-adding updates only the probability and keeps the first
    /// Name and Description.
    /// </summary>
    public void AddModifier(IModifierObjectElement modifier, float probability) {
        ModifierEntry existingModifier = modifiers.Find(entry => entry.Modifier == modifier);
        if (existingModifier != null) {
            // If the modifier already exists, update its probability
            existingModifier.Probability = probability;
            // The log shows a percentage, so 0.15 is logged as 15%.
            Debug.Log($"Updated probability of existing modifier to {probability * 100}%.");
        } else {
            // If the modifier does not exist, add it with its probability
            modifiers.Add(new ModifierEntry { Modifier = modifier, Probability = probability, Description = modifier.Description, Name = modifier.Name });
        }
    }

    public void AddModifier(IModifierLevelElement modifier, float probability) {
        ModifierEntry existingModifier = modifiers.Find(entry => entry.LevelModifier == modifier);
        if (existingModifier != null) {
            // If the modifier already exists, update its probability
            existingModifier.Probability = probability;
            Debug.Log($"Updated probability of existing modifier to {probability * 100}%.");
        } else {
            // If the modifier does not exist, add it with its probability
            modifiers.Add(new ModifierEntry { LevelModifier = modifier, Probability = probability, Description = modifier.Description, Name = modifier.Name });
        }
    }


    /// <summary>
    /// This also drops the modifier from the active list, so it stops applying at once. It returns
    /// false if no entry existed.
    /// </summary>
    public bool RemoveModifier(IModifierObjectElement modifier) {
        ModifierEntry existingModifier = modifiers.Find(entry => entry.Modifier == modifier);
        if (existingModifier != null) {
            modifiers.Remove(existingModifier);


            if (activeObjectModifiers.Contains(modifier)) {
                activeObjectModifiers.Remove(modifier);
            }
            return true;
        }

        return false;
    }

    public bool RemoveModifier(IModifierLevelElement modifier) {
        ModifierEntry existingModifier = modifiers.Find(entry => entry.LevelModifier == modifier);
        if (existingModifier != null) {
            modifiers.Remove(existingModifier);

            if (activeLevelModifiers.Contains(modifier)) {
                activeLevelModifiers.Remove(modifier);
            }
            return true;
        }

        return false;
    }



    void Awake() {
        Instance = this; 
    }
}
