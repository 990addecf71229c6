/*
 * Level modifier that widens the density range of spawn-type level elements, optionally only those
 * whose prefabs include one object classifier. Initialize gates it by difficulty and registers its
 * map probability with ModifierEngine, the same way the object modifiers do. Once active,
 * ApplyLevelModifier edits DensityMin and DensityMax of the elements directly.
 */
using UnityEngine;

public class DifficultyModifier_IncreaseSpawns : MonoBehaviour, IModifierLevelElement {


    [System.NonSerialized] public int Difficulty;
    public Vector2Int RequiredDifficultyMinMax = new Vector2Int(1, 100);

    public float DensityIncrease_Min = 1f;
    public float DensityIncrease_Max = 3f;


    public float BaseMapProbability = 0.05f;
    public float MapProbabilityIncreasePerDifficulty = 0.01f;



    /// <summary>
    /// With None, any spawn element qualifies. Otherwise at least one prefab must carry
    /// GameobjectData with this classifier.
    /// </summary>
    public GameobjectData.ObjectClassifier RequiredObjectClassifier = GameobjectData.ObjectClassifier.None;


    public string Description {
        get {
            // These products are shown as percentages, but the same products are added to the
            // density bounds as raw values.
            float densityIncreaseMin = DensityIncrease_Min * Difficulty;
            float densityIncreaseMax = DensityIncrease_Max * Difficulty;
            if (RequiredObjectClassifier != GameobjectData.ObjectClassifier.None) {
                return $"Increased spawn rate of generators spawning {RequiredObjectClassifier} by {densityIncreaseMin:F2}% to {densityIncreaseMax:F2}%";
            } else {
                return $"Increased spawn rate of generators by {densityIncreaseMin:F2}% to {densityIncreaseMax:F2}%";
            }
        }
    }


    public virtual string Name => transform.name;


    public void ApplyLevelModifier(ProceduralLevelGenerator generator, IProceduralLevelElement[] levelElements) {
        for (int i = 0; i < levelElements.Length; i++) {
            // Only HODLLevelElement instances classified as Spawn are changed.
            if (levelElements[i] is HODLLevelElement hodlLevelElement) {
                if (hodlLevelElement.Classifier == IProceduralLevelElement.LevelElementClassifier.Spawn) {
                    var prefabs = hodlLevelElement.GetPrefabs();
                    // Elements with no prefabs are skipped even when no classifier is required.
                    if (prefabs.Count == 0)
                        continue;

                    // This starts true for None, so the prefab scan cannot block the element.
                    // Otherwise a single matching prefab is enough; null entries and prefabs
                    // without GameobjectData are ignored.
                    bool containsClassifier = RequiredObjectClassifier == GameobjectData.ObjectClassifier.None;
                    for (int o = 0; o < prefabs.Count; o++) {

                        if (prefabs[o] != null && prefabs[o].TryGetComponent<GameobjectData>(out var data)) {
                            if (data.Classifier == RequiredObjectClassifier) {
                                containsClassifier = true;
                            }
                        }
                    }

                    if (containsClassifier) {
                        // The increase adds up on each call. For example, difficulty 5 with bounds
                        // 1 and 3 adds 5 to DensityMin and 15 to DensityMax.
                        hodlLevelElement.DensityMin += DensityIncrease_Min * Difficulty;
                        hodlLevelElement.DensityMax += DensityIncrease_Max * Difficulty;
                    }
                }
            }
        }
    }

    public void Initialize(int difficulty) {
        this.Difficulty = difficulty;
        ModifierEngine engine = ModifierEngine.Instance;
        if (Difficulty >= RequiredDifficultyMinMax.x && Difficulty <= RequiredDifficultyMinMax.y) {
            engine.AddModifier(this, BaseMapProbability + Difficulty * MapProbabilityIncreasePerDifficulty);
        } else {
            engine.RemoveModifier(this);
        }
    }

}
