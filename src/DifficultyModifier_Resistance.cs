/*
 * Gives objects carrying EnemyAI a random resistance of ResistType, between ResistMin and
 * ResistMax times difficulty, through DamageResist.AddResist.
 */
using UnityEngine;

public class DifficultyModifier_Resistance : DefaultObjectModifier, IModifierObjectElement {
    public float ResistMin = 1f;
    public float ResistMax = 3f;
    public ElementType ResistType;

    public override string Description {
        get {
            float min = ResistMin * Difficulty;
            float max = ResistMax * Difficulty;
            return $"Enemies have {min:F2}% to {max:F2}% increased {ResistType.ToString()} resistance.";
        }
    }


    public override void ApplyObjectModifier(GameobjectData gameObjectData) {

        if (gameObjectData.GetComponent<EnemyAI>()) {
            // For example, difficulty 5 with bounds 1 and 3 draws from 5 to 15.
            var resist = UnityEngine.Random.Range(ResistMin * Difficulty, ResistMax * Difficulty);
            DamageResist.AddResist(ResistType, gameObjectData, resist);
        }
    }

}
