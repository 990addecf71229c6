/*
 * Copies this attachment's damage settings onto a piece. Effect adds a new CollisionDamage
 * component to the given object, gives the piece this attachment's layer, and copies each
 * configured field across.
 */
using Sollevik.Core.LMS;
using UnityEngine;

namespace Sollevik.Core.LMS
{
    public class MeshPieceAttachment_CollisionDamage : MeshPieceAttachment
    {
        [Tooltip("Damage I get when colliding with something.")]
        public float Damage = 3;
        public bool BiDirectional;
        [Tooltip("Damage the enemy recieves by colliding with me.")]
        public float BiDirectionalDamage = 3;
        public RandomPitch CollisionSound;
        public ParticleSystem CollisionEffect;
        public int CollisionEffectEmissionRate = 3;
        public ElementType Type = ElementType.Physical;

        public override void Effect(GameObject piece)
        {
            // AddComponent always adds a new component, so calling Effect twice on one piece
            // leaves two CollisionDamage components on it.
            CollisionDamage collisionDamage = piece.AddComponent<CollisionDamage>();
            piece.layer = this.gameObject.layer;
            collisionDamage.Damage = Damage;
            collisionDamage.BiDirectional = BiDirectional;
            collisionDamage.BiDirectionalDamage = BiDirectionalDamage;
            collisionDamage.CollisionSound = CollisionSound;
            collisionDamage.CollisionEffect = CollisionEffect;
            collisionDamage.CollisionEffectEmissionRate = CollisionEffectEmissionRate;
            collisionDamage.Type = Type;
        }
    }
}
