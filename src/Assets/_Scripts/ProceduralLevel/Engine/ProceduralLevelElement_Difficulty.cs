/*
 * Gate element: its children are generated and finalized only when the current difficulty setting
 * is at least RequiredDifficulty, so a difficulty of 1 against the default 2 skips the whole
 * subtree.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProceduralLevelElement_Difficulty : ProceduralLevelElement
{
    public int RequiredDifficulty = 2;
    public override IProceduralLevelElement.LevelElementClassifier Classifier { get { return IProceduralLevelElement.LevelElementClassifier.None; } }

    protected override IEnumerator GenerateContent(ProceduralLevelGenerator proceduralLevelGenerator)
    {
        isvalid = GamePlayStatics.Settings.DifficultySettings.Difficulty >= RequiredDifficulty;
        yield return new WaitForFixedUpdate();
    }
}
