/*
 * Maps activation to starting an event sequence and deactivation to aborting it; the sequence is
 * also aborted on destroy.
 */
using UnityEngine;

public class BasicSequenceSpell : BasicAbility
{
    public EventSequence SpellSequence;

    public bool DeactivateOnStart = true;

    private GameobjectData root;

    private void Start()
    {
        if (!gameObject.GetComponentInParent<ShipController>())
        {
            return;
        }

        root = gameObject.GetComponentInParent<ShipController>().GetComponent<GameobjectData>();

        // Under a ship, the sequence is aborted at start unless DeactivateOnStart is cleared.
        if (DeactivateOnStart)
        {
            DeactivateAbility();
        }
    }

    public override void ActivateAbility()
    {
        SpellSequence._Startsequence();
    }

    public override void DeactivateAbility()
    {
        SpellSequence._Abortsequence();
    }

    private void OnDestroy()
    {
        SpellSequence._Abortsequence();
    }
}
