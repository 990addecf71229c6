/*
 * Moves this object every physics step along Direction, easing a speed multiplier between
 * SpeedModifierMin, 1 and SpeedModifierMax according to the Accelerate and Brake flags. Awake
 * publishes this instance as GamePlayStatics.AutoScrollSystem, where the brake, speed and focus
 * components read or set its state. Height eases toward the player or toward a fixed y.
 * MoveToTarget replaces forward motion with easing toward TargetPositionX.
 */
using UnityEngine;

namespace PritaRel.Basics
{
    /// <summary>
    /// The central system for the circular wheel system, controlling movement, speed, acceleration and braking.
    /// </summary>
    public class AutoScroller : MonoBehaviour
    {
        public Vector3 Direction = new Vector3(1, 0, 0);
        public float Speed = 0.0f;
        public float CorrectionSpeed = 0.01f;
        public bool UnlockY;
        public float TargetPositionY;
        public bool MoveToTarget;
        public float SpeedModifier = 1.0f;
        public float SpeedModifierTarget = 1.0f;
        public float SpeedModifierMin = 0.5f;
        public float SpeedModifierMax = 2.0f;
        public float AccelerationSpeed = 0.1f;
        public float BrakeSpeed = 0.1f;
        public bool Accelerate { get; set; }
        public bool Brake { get; set; }
        public float TargetPositionX;

        void Awake()
        {
            GamePlayStatics.AutoScrollSystem = this;
        }

        void FixedUpdate()
        {
            // The target resets every step, so it only moves away from 1 while a flag is held.
            // Brake is checked last and wins when both flags are set.
            SpeedModifierTarget = 1;
            float CurrentBrakeSpeed = BrakeSpeed;
            float CurrentAccelerationSpeed = AccelerationSpeed;

            if (Accelerate)
            {
                SpeedModifierTarget = SpeedModifierMax;
                CurrentAccelerationSpeed = AccelerationSpeed * 2;
            }
            if (Brake)
            {
                SpeedModifierTarget = SpeedModifierMin;
                CurrentBrakeSpeed = BrakeSpeed * 2;
            }

            if (SpeedModifier < SpeedModifierTarget)
            {
                // Rates are per second. Example: an AccelerationSpeed of 0.1, doubled to 0.2, with
                // a 0.02 s step adds 0.004 per step. Going from 1 to 2 then takes 250 steps, or 5
                // s, and the clamp stops any overshoot.
                SpeedModifier += CurrentAccelerationSpeed * Time.fixedDeltaTime;
                if (SpeedModifier > SpeedModifierTarget)
                {
                    SpeedModifier = SpeedModifierTarget;
                }
            }
            else if (SpeedModifier > SpeedModifierTarget)
            {
                SpeedModifier -= CurrentBrakeSpeed * Time.fixedDeltaTime;
                if (SpeedModifier < SpeedModifierTarget)
                {
                    SpeedModifier = SpeedModifierTarget;
                }
            }

            var position = transform.position;

            if (UnlockY)
            {
                // CorrectionSpeed is the fraction of the gap closed each physics step; for
                // example, 0.01 closes 1% of the gap per step.
                position.y = Mathf.Lerp(position.y, Player._Current.transform.position.y, CorrectionSpeed);
            }
            else
            {
                position.y = Mathf.Lerp(position.y, TargetPositionY, CorrectionSpeed);
            }

            if (MoveToTarget)
            {
                position.x = Mathf.LerpUnclamped(position.x, TargetPositionX, CorrectionSpeed);
            }
            else
            {
                // This is distance per physics step, not per second: a Speed of 0.1 at multiplier
                // 2 moves 0.2 units each step.
                position += Direction * Speed * SpeedModifier;
            }

            transform.position = position;
        }
    }
}
