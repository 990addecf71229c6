/*
 * Decides on each AI tick how the parent ship attacks. If the target must be in the cone and is
 * not, nothing happens. Otherwise it advances the AttackSequence coroutine by one step, or runs
 * the AttackPattern, or falls back to the ship's "MainCore" ability. AIStart must run before
 * AIUpdate, since it finds the ship and creates the sequence enumerator.
 */
using Sollevik.Core.Math;
using UnityEngine;

public class AI_Attack : AI_Base
{
    public float Attackangle = 40;
    public bool RequiresTargetInCone;
    public AttackPatterns AttackPattern;
    [HideInInspector]
    public ShipController Ship;
    public AI_AttackSequence AttackSequence;
    /// <summary>
    /// Created once in AIStart and stepped by hand, so the sequence only advances on ticks that
    /// pass the cone check.
    /// </summary>
    System.Collections.IEnumerator attacksequence;
    /// <summary>
    /// Draws the two edges of the attack cone, each FireRange long.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        AI = GetComponent<EnemyAI>();
        Vector2 vec1 = MathUtilities.kreisPosition(transform.eulerAngles.z + Attackangle / 2);
        Vector2 vec2 = MathUtilities.kreisPosition(transform.eulerAngles.z - Attackangle / 2);
        Gizmos.DrawLine(transform.position, transform.position + new Vector3(vec1.x, vec1.y) * AI.FireRange);
        Gizmos.DrawLine(transform.position, transform.position + new Vector3(vec2.x, vec2.y) * AI.FireRange);
        AttackPattern.OnDrawGizmosSelected();
    }

    public override void AIStart()
    {
        Ship = GetComponentInParent<ShipController>();

        if (AttackSequence)
        {
            attacksequence = AttackSequence.AttackSequence();
        }
        

    }

    public override void AIUpdateStop()
    {
        if (AttackSequence)
        {
            AttackSequence.StopAttacks();
        }

    }

    public override void AIUpdate()
    {
        if (RequiresTargetInCone && !insideCone(Attackangle))
        {
            return;
        }

        if (AttackSequence)
        {
            attacksequence.MoveNext();
            return;
        }

        if (AttackPattern != null && AttackPattern.Attacks.Count > 0)
        {
            // Handed this component before each attack so the pattern can reach it.
            AttackPattern.AttackSystem = this;
            AttackPattern.Attack();
        }
        else
            Ship._ActivateAbility("MainCore");
    }

    bool insideCone(float Cone)
    {
        if (AI._Target == null) return false;
        // Angles are in degrees from 0 to 360, the range of eulerAngles.z. Facing 90 with a 40
        // degree cone accepts targets between 70 and 110. The later branches handle wrap-around.
        // Facing 350, the cone reaches 370, so a target at 5 also counts, because 5 is below
        // 350-360+20 = 10. Facing 10, the cone starts at -10, so a target at 355 counts, because
        // 355 is above 10+360-20 = 350.
        if (AI.angleToTarget > transform.eulerAngles.z - Cone / 2f && AI.angleToTarget < transform.eulerAngles.z + Cone / 2)
        {
            return true;
        }
        else if (transform.eulerAngles.z + Cone / 2f > 360 && AI.angleToTarget < transform.eulerAngles.z - 360 + Cone / 2)
        {
            return true;
        }
        else if (transform.eulerAngles.z - Cone / 2f <= 0 && AI.angleToTarget > transform.eulerAngles.z + 360 - Cone / 2)
        {
            return true;
        }
        else
            return false;
    }
}
