/*
 * Rolls which registered modifiers are active for a run, then applies them. InitializeModifiers
 * comes first: it clears the active lists, lets each active child modifier re-register or remove
 * its entry for the difficulty, then rolls every entry. The Apply methods then run the active
 * modifiers on one target's data or on all level elements under a generator, inactive ones
 * included.
 */
using UnityEngine;


public partial class ModifierEngine : MonoBehaviour {
    public void ApplyObjectModifier(ProceduralGameBalancerTarget target) {

        GameobjectData gameObjectData = target.data;

        for (int i = 0; i < activeObjectModifiers.Count; i++) {
            activeObjectModifiers[i].ApplyObjectModifier(gameObjectData);
        }
    }



    public void ApplyLevelModifiers(ProceduralLevelGenerator generator) {
        var levelElements = generator.GetComponentsInChildren<IProceduralLevelElement>(true);
        foreach (var modifier in activeLevelModifiers) {
            modifier.ApplyLevelModifier( generator, levelElements);
        }
    }



    public void InitializeModifiers(int difficulty) {
        activeObjectModifiers.Clear();
        activeLevelModifiers.Clear();

        // Without includeInactive, modifiers on inactive objects are not reinitialized, so their
        // entries from earlier calls keep their old probabilities.
        var modifiers = GetComponentsInChildren<IModifierObjectElement>();
        foreach (IModifierObjectElement modifier in modifiers) {
            modifier.Initialize(difficulty);
        }

        var levelModifiers = GetComponentsInChildren<IModifierLevelElement>();
        foreach (var modifier in levelModifiers) {
            modifier.Initialize(difficulty);
        }

        foreach (var entry in this.modifiers) {
            // Each entry gets its own roll. For example, probability 0.15 activates it in about
            // 15% of runs.
            if (UnityEngine.Random.value <= entry.Probability) {
                if (entry.Modifier != null) {
                    Debug.Log($"Applied Modifier: {entry.Modifier.Description}");
                    activeObjectModifiers.Add(entry.Modifier);
                }
                if (entry.LevelModifier != null) {
                    Debug.Log($"Applied Level Modifier: {entry.LevelModifier.Description}");
                    activeLevelModifiers.Add(entry.LevelModifier);
                }
            }
        }
    }
}
