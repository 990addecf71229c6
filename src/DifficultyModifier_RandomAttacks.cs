/*
 * Gives attack core slots on non-player classified objects a per-slot chance to have their item
 * swapped for a random AttackItemList entry. The chance grows with difficulty.
 */
using System.Collections.Generic;
using UnityEngine;

public class DifficultyModifier_RandomAttacks : DefaultObjectModifier, IModifierObjectElement {
    public float BaseProbability = 0.1f;
    public float ProbabilityIncreasePerDifficulty = 0.02f;
    public BasicItem[] AttackItemList;
    public List<GameobjectData.ObjectClassifier> Classifiers = new List<GameobjectData.ObjectClassifier>();


    /// <summary>
    /// For example, difficulty 10 gives 0.1 + 10 * 0.02 = 0.3, displayed as 30.0%.
    /// </summary>
    float CurrentProbability => BaseProbability + Difficulty * ProbabilityIncreasePerDifficulty;

    public override string Description {
        get {
            if (Classifiers.Count > 0) {
                string classifierDescription = string.Join(", ", Classifiers);
                return $"{classifierDescription} have a {CurrentProbability * 100:F1}% chance to possess a random attack gemstone.";
            } else {
                return $"Enemies have a {CurrentProbability * 100:F1}% chance to possess a random attack gemstone.";
            }
        }
    }


    public override void ApplyObjectModifier(GameobjectData gameObjectData) {

        if (gameObjectData.Classifier == GameobjectData.ObjectClassifier.None) return;
        if (Classifiers.Count > 0 && !Classifiers.Contains(gameObjectData.Classifier))
            return;



        // Unity's object-to-bool conversion makes this true when no Player component is present,
        // so players keep their items.
        if (gameObjectData.GetComponent<Player>() == false) {
            //Add special attachment
            var slots = gameObjectData.GetComponentsInChildren<ItemSlot>();
            for (int i = 0; i < slots.Length; i++) {
                // Empty slots and non-core items are never replaced.
                if (slots[i].InitialItem == null)
                    continue;

                if (slots[i].InitialItem.itemType != ItemType.Cores) //Only modify attacks
                    continue;

                if (Random.value > CurrentProbability) continue;

                // Both InitialItem and Item are set, so the slot's starting item and current item
                // stay the same.
                slots[i].InitialItem = AttackItemList[Random.Range(0, AttackItemList.Length)];
                slots[i].Item = slots[i].InitialItem;
            }
        }
    }

}
