/*
 * Switches between two event sequences as the AI starts and stops. Starting runs OnActiveSequence
 * and aborts OnInactiveSequence, and stopping does the reverse. Either sequence may be left
 * unassigned.
 */
using Sollevik.Core.Math;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

//Will initialize a sequence.
public class AI_Sequence : AI_Base
{
    public EventSequence OnActiveSequence;
    public EventSequence OnInactiveSequence;

    public override void AIUpdateInit()
    {
        if (OnActiveSequence)
        {
            OnActiveSequence._Startsequence();
        }
        if (OnInactiveSequence)
        {
            OnInactiveSequence._Abortsequence();
        }
    }

    public override void AIUpdateStop()
    {
        if (OnInactiveSequence)
        {
            OnInactiveSequence._Startsequence();
        }
        if (OnActiveSequence)
        {
            OnActiveSequence._Abortsequence();
        }
    }
}
