/*
 * Pauses level generation for Seconds seconds of scaled game time by yielding a WaitForSeconds
 * from its content step, giving work started by earlier elements time to progress; it spawns
 * nothing itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PritaRel.Basics
{
    /// <summary>
    /// Generation pause for GameObjects like Voxles to finish
    /// </summary>
    public class ProceduralLevelElement_Wait : ProceduralLevelElement
    {
        public float Seconds = 3;
        public override IProceduralLevelElement.LevelElementClassifier Classifier => IProceduralLevelElement.LevelElementClassifier.None;

        protected override IEnumerator GenerateContent(ProceduralLevelGenerator proceduralLevelGenerator)
        {
            yield return new WaitForSeconds(Seconds);
        }
    }
}
