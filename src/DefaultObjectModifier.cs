/*
 * Registers a difficulty-gated object modifier with the shared ModifierEngine. The per-object
 * effect and its text come from subclasses, which override ApplyObjectModifier and Description.
 */
using UnityEngine;

public class DefaultObjectModifier : MonoBehaviour, IModifierObjectElement {

    [System.NonSerialized] public int Difficulty;
    public Vector2Int RequiredDifficultyMinMax = new Vector2Int(1, 100);
    public float BaseMapProbability = 0.05f;
    public float MapProbabilityIncreasePerDifficulty = 0.01f;

    public virtual string Description => "";

    public virtual string Name => transform.name;

    public virtual void ApplyObjectModifier(GameobjectData gameObjectData) {

    }

    /// <summary>
    /// Inside the inclusive difficulty range, the map probability is added or updated; outside it,
    /// the entry is removed. Example: difficulty 10 gives 0.05 + 10 * 0.01 = 0.15.
    /// </summary>
    public void Initialize(int difficultyLevel) {
        this.Difficulty = difficultyLevel;
        ModifierEngine engine = ModifierEngine.Instance;
        var probability = BaseMapProbability + Difficulty * MapProbabilityIncreasePerDifficulty;


        if (Difficulty >= RequiredDifficultyMinMax.x && Difficulty <= RequiredDifficultyMinMax.y) {
            engine.AddModifier(this, probability);
        } else {
            engine.RemoveModifier(this);
        }
    }

}
