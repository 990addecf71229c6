/*
 * Shows the auto scroller's speed multiplier through staged particle effects and sounds. Each
 * frame Update reads SpeedModifier and calls UpdateParticleEmission, which starts, tunes or stops
 * every stage's continuous particles and sound. Update then fires each stage's one-shot barrier
 * effect when the multiplier reaches that stage's threshold.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PritaRel.Basics
{
    /// <summary>
    /// A indicator system that can be put under the player to display the current speed status of
    /// the AutoScroller via particles and sounds
    ///</summary>
    public class AutoScrollerSpeedIndicator : MonoBehaviour
    {
        [System.Serializable]
        public struct SpeedStage
        {
            public float speedThreshold;
            public float baseEmissionRate;
            public ParticleSystem particleSystem;
            public AnimationCurve emissionCurve;
            public RandomPitch sound;
            public ParticleSystem soundBarrierEffect;
            public RandomPitch soundBarrier;
            /// <summary>
            /// This flag marks that the barrier effect has fired since the multiplier last rose to
            /// the threshold. It is cleared once the multiplier falls below, so the effect fires
            /// again on the next crossing.
            /// </summary>
            [HideInInspector]
            public bool soundBarrierPlayed;
        }

        public float currentSpeed;

        public List<SpeedStage> speedStages;

        void Update()
        {
            currentSpeed = GamePlayStatics.AutoScrollSystem.SpeedModifier;
            UpdateParticleEmission();
            for (int i = 0; i < speedStages.Count; i++)
            {
                // Indexing the list returns a copy of the struct, so changes must be written back
                // to speedStages[i] to persist.
                SpeedStage speedStage = speedStages[i];
                if (currentSpeed >= speedStage.speedThreshold)
                {
                    if (speedStage.soundBarrierEffect != null && !speedStage.soundBarrierPlayed)
                    {
                        speedStage.soundBarrierEffect.Play();
                        speedStage.soundBarrier.Play();
                        speedStage.soundBarrierPlayed = true;
                        speedStages[i] = speedStage;
                    }
                }
                else
                {
                    speedStage.soundBarrierPlayed = false;
                    speedStages[i] = speedStage;
                }
            }
        }

        void UpdateParticleEmission()
        {
            for (int i = 0; i < speedStages.Count; i++)
            {
                SpeedStage speedStage = speedStages[i];
                var emission = speedStage.particleSystem.emission;
                if (currentSpeed >= speedStage.speedThreshold)
                {
                    // Example: a base rate of 20 and a curve value of 0.5 at the current
                    // multiplier give 10 particles per second. The emission module writes through
                    // to the particle system.
                    emission.rateOverTime = speedStage.emissionCurve.Evaluate(currentSpeed) * speedStage.baseEmissionRate;
                    // The loop sound starts and stops together with the particles, so it isn't
                    // restarted every frame.
                    if (!speedStage.particleSystem.isPlaying)
                    {
                        speedStage.particleSystem.Play();
                        speedStage.sound.Play();
                    }
                }
                else
                {
                    if (speedStage.particleSystem.isPlaying)
                    {
                        speedStage.particleSystem.Stop();
                        speedStage.sound.Stop();
                    }
                }
                speedStages[i] = speedStage; // Update the struct in the list if necessary
            }
        }
    }
}
