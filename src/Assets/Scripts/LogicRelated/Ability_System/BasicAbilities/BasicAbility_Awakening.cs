/*
 * Starts the assigned event sequence when AwakeAbility is called.
 */
using UnityEngine;


public class BasicAbility_Awakening : MonoBehaviour
{
    public EventSequence AwakeningSequence;

    public void AwakeAbility()
    {
        AwakeningSequence._Startsequence();
    }
}
