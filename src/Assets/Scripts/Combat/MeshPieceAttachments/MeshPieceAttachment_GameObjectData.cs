/*
 * Turns a piece into an object that decays. Effect adds a GameobjectData component, copies this
 * attachment's layer, and sets up health so that it drains away and the piece is destroyed on
 * death with the configured effect.
 */
using Sollevik.Core.LMS;
using UnityEngine;

namespace Sollevik.Core.LMS
{
    public class MeshPieceAttachment_GameObjectData : MeshPieceAttachment
    {
        public Vector2Int DecayTime_Min_Max;
        public float DecayHealthMultiplier = 1f;
        public GameObject DeathEffect;
        public float DeathEffectScale = 1;
        public override void Effect(GameObject piece)
        {
            GameobjectData gameobjectData = piece.AddComponent<GameobjectData>();
            piece.layer = this.gameObject.layer;

            float random = Random.Range((float)DecayTime_Min_Max.x, (float)DecayTime_Min_Max.y);
            // Health is the roll times the multiplier, and regeneration is minus the multiplier,
            // so their ratio is the roll itself. Rolling 4 with multiplier 5 gives 20 health at
            // -5.
            gameobjectData.MaxHealth =  random* DecayHealthMultiplier;
            gameobjectData.Health = gameobjectData.MaxHealth;
            gameobjectData.Healthregeneration_Second = -DecayHealthMultiplier;
            gameobjectData.DeathEffect = DeathEffect;
            gameobjectData.DeathEffectScale = DeathEffectScale;
            gameobjectData.DestroyOnDeath = true;
        }
    }
}
