/*
 * Gives attack core slots on spawned non-player objects a chance to be wrapped in a random bullet
 * launcher modifier. Two chances apply in turn: the inherited map probability decides whether the
 * engine activates this modifier for a run, then CurrentProbability is rolled for each qualifying
 * slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class DifficultyModifier_BulletModifier : DefaultObjectModifier, IModifierObjectElement {
    public float BaseProbability = 0.1f;
    public float ProbabilityIncreasePerDifficulty = 0.02f;
    public List<GameobjectData.ObjectClassifier> Classifiers = new List<GameobjectData.ObjectClassifier>();


    public string DescriptionText;
    public BulletLauncherModifier[] ModifierList;

    /// <summary>
    /// Per-slot chance. For example, difficulty 5 gives 0.1 + 5 * 0.02 = 0.2, shown as 20.0% in
    /// Description.
    /// </summary>
    float CurrentProbability => BaseProbability + Difficulty * ProbabilityIncreasePerDifficulty;

    public override string Description {
        get {
            if (Classifiers.Count > 0) {
                string classifierDescription = string.Join(", ", Classifiers);
                return $"{classifierDescription} have a {CurrentProbability * 100:F1}% chance to apply following effect to attack gemstones:" + DescriptionText;
            } else {
                return $"Enemies have a {CurrentProbability * 100:F1}% chance to apply following effect to attack gemstones:" + DescriptionText;
            }
        }
    }


    public override void ApplyObjectModifier(GameobjectData gameObjectData) {

        // Objects without a classifier are never touched, and an empty Classifiers list accepts
        // every other classifier.
        if (gameObjectData.Classifier == GameobjectData.ObjectClassifier.None) return;
        if (Classifiers.Count > 0 && !Classifiers.Contains(gameObjectData.Classifier))
            return;



        if (gameObjectData.GetComponent<Player>() == false) {
            //Add special attachment
            var slots = gameObjectData.GetComponentsInChildren<ItemSlot>();
            for (int i = 0; i < slots.Length; i++) {
                if (slots[i].InitialItem == null)
                    continue;

                if (slots[i].InitialItem.itemType != ItemType.Cores) //Only modify attacks
                    continue;

                // A roll above the chance skips only this slot, so each slot is decided on its
                // own.
                if (Random.value > CurrentProbability) continue;



                //Replace slot parent with modified parent

                var ModifierParent = Instantiate(ModifierList[Random.Range(0, ModifierList.Length)].gameObject, slots[i].transform.parent);
                // The copy is a child of the slot's old parent with zero local offset and rotation
                // and unit scale, so its frame matches that parent's.
                ModifierParent.transform.localPosition = Vector3.zero;
                ModifierParent.transform.localRotation = Quaternion.identity;
                ModifierParent.transform.localScale = Vector3.one;
                // Passing false keeps the slot's local position, rotation and scale, so the slot
                // stays where it was, now nested under the modifier.
                slots[i].transform.SetParent(ModifierParent.transform, false);
                slots[i].GetComponentInChildren<BulletLauncherController>().UpdateModifiers();
            }
        }
    }

}
