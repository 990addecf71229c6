/*
 * Each late update turns the object toward a point offset by AI.targetForce in XY, so it faces the
 * way it is being pushed.
 */
using Sollevik.Core.Math;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class AI_RotateToMovement : AI_Base
{
    public override void AILateUpdate()
    {
        Vector3 newDir = AI.targetForce;
        var point = transform.position + new Vector3(newDir.x, newDir.y, 0);
        AIMovement.RotateTowardsObject(gameObject, (Vector2)point, AI.TurnSpeed * SpeedMultiplicator);
    }
}
