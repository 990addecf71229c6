/*
 * Adds a random amount of health regeneration per second to objects carrying EnemyAI, scaled by
 * difficulty. Other objects are skipped.
 */
using UnityEngine;

public class DifficultyModifier_HealthRegen : DefaultObjectModifier, IModifierObjectElement {


    public float BaseHealthRegeneration_Min = 0.01f;
    public float BaseHealthRegeneration_Max = 0.03f;

    public override string Description {
        get {
            float healthRegenerationMin = BaseHealthRegeneration_Min * Difficulty;
            float healthRegenerationMax = BaseHealthRegeneration_Max * Difficulty;
            return $"Enemy health regeneration is increased by {healthRegenerationMin:F2} to {healthRegenerationMax:F2} units per second.";
        }
    }

    public override void ApplyObjectModifier(GameobjectData gameObjectData) {
        if (gameObjectData.GetComponent<EnemyAI>()) {
            // Each bound is the base times difficulty. For example, difficulty 10 draws from 0.1
            // to 0.3, and difficulty 0 adds nothing.
            var regeneration = UnityEngine.Random.Range(BaseHealthRegeneration_Min * Difficulty, BaseHealthRegeneration_Max * Difficulty);
            gameObjectData.Healthregeneration_Second += regeneration;
        }
    }

}
