/*
 * Raises MaxHealth of classified objects by a random percentage that grows with difficulty, then
 * refills their health.
 */
using System.Collections.Generic;
using UnityEngine;

public class DifficultyModifier_Health : DefaultObjectModifier, IModifierObjectElement {
    public float HealthIncrease_Min = 1f;
    public float HealthIncrease_Max = 3f;
    public Vector2 HealthIncreasePerDifficultyMinMax;
    public List<GameobjectData.ObjectClassifier> Classifiers = new List<GameobjectData.ObjectClassifier>();


    public override string Description {
        get {
            float min = HealthIncrease_Min + HealthIncreasePerDifficultyMinMax.x * Difficulty;
            float max = HealthIncrease_Max + HealthIncreasePerDifficultyMinMax.y * Difficulty;
            if (Classifiers.Count > 0) {
                string classifierDescription = string.Join(", ", Classifiers);
                return $"Increased health of {classifierDescription} by {min:F2}% to {max:F2}%";
            } else {
                return $"Increased enemy health by {min:F2}% to {max:F2}%";
            }
        }
    }


    public override void ApplyObjectModifier(GameobjectData gameObjectData) {
        if (gameObjectData.Classifier == GameobjectData.ObjectClassifier.None) return;
        if (Classifiers.Count > 0 && !Classifiers.Contains(gameObjectData.Classifier))
            return;

        // The percent bounds grow linearly. For example, min 1, max 3 and per-difficulty (0.5, 1)
        // at difficulty 4 give 3% to 7%, a factor between 1.03 and 1.07.
        float healthFactor = 1f + UnityEngine.Random.Range(
            HealthIncrease_Min + HealthIncreasePerDifficultyMinMax.x * Difficulty,
            HealthIncrease_Max + HealthIncreasePerDifficultyMinMax.y * Difficulty) * 0.01f;

        // Negative settings can pull the factor down. It is floored at -0.95, and MaxHealth itself
        // is floored at 1 below.
        if (healthFactor < -0.95f)
            healthFactor = -0.95f;


        gameObjectData.MaxHealth *= healthFactor;
        if (gameObjectData.MaxHealth < 1f) {
            gameObjectData.MaxHealth = 1f;
        }
        gameObjectData._HealFull();
    }

}
