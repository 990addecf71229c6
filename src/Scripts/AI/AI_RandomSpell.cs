/*
 * Casts spell patterns at random. A coroutine started in AIUpdateInit rolls once per second while
 * IsActive, with RandomSpellRate as a percent chance, and sets isCasting. The next AIUpdate gives
 * each inactive pattern one roll against its CastChance to activate on the parent ShipController
 * found in AIStart, then clears the flag. Active patterns count CurrentDuration down by the fixed
 * time step and are deactivated once it is at or below zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sollevik.Core.Math;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class AI_RandomSpell : AI_Base
{
    [Range(0,100)]
    public float RandomSpellRate;
    public AI_SpellElementPattern[] SpellPatterns;
    [HideInInspector]
    public ShipController Ship;

    private bool isCasting = false;
    private float spellcastingduration = 0;

    public override void AIStart()
    {
        Ship = GetComponentInParent<ShipController>();
    }

    public override void AIUpdateInit()
    {
        base.AIUpdateInit();
        StartCoroutine(ChanceCounter());
    }

    public System.Collections.IEnumerator ChanceCounter()
    {
        while(IsActive)
        {
            if (UnityEngine.Random.Range(0f, 100f) < RandomSpellRate)
            {
                isCasting = true;
            }
            // With RandomSpellRate 25, this averages one cast roll every four seconds.
            yield return new WaitForSeconds(1);
        }
    }

    public override void AIUpdate()
    {
        if (isCasting)
        {
            for (int i = 0; i < SpellPatterns.Length; i++)
            {
                AI_SpellElementPattern pattern = SpellPatterns[i];
                if (!pattern.IsActivated && UnityEngine.Random.Range(0, 100f) < pattern.CastChance)
                {
                    pattern.ActivateSpell(Ship);
                }
            }
            isCasting = false;
        }

        for (int i = 0; i < SpellPatterns.Length; i++)
        {
            AI_SpellElementPattern pattern = SpellPatterns[i];
            if (pattern.IsActivated)
            {
                if (pattern.CurrentDuration <= 0)
                {
                    pattern.DeactivateSpell(Ship);
                }
                pattern.CurrentDuration -= Time.fixedDeltaTime;
            }
        }
    }
}
