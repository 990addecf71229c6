using UnityEngine;

namespace PritaRel.Basics
{
    /// <summary>
    /// An indicator system that can be put under the player to display the current braking status of
    /// the AutoScroller circular wheel system via particles
    /// </summary>
    public class AutoScrollerBrakeIndicator : MonoBehaviour
    {
        public ParticleSystem BrakeIndicator;
        public AudioSource BrakeSound;

        // Update is called once per frame
        private void Update()
        {
            // Uses the particle playing state as the record, so Play and Stop fire only when
            // braking changes. The sound follows the particles.
            if (BrakeIndicator)
            {
                bool brake = GamePlayStatics.AutoScrollSystem.Brake;

                if (brake && !BrakeIndicator.isPlaying)
                {
                    BrakeIndicator.Play();
                    BrakeSound.Play();
                }

                if (!brake && BrakeIndicator.isPlaying)
                {
                    BrakeIndicator.Stop();
                    BrakeSound.Stop();
                }
            }
        }
    }
}
