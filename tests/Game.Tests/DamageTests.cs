/*
 * Tests GameobjectData's own damage, regeneration and death. LoadArena sets up the shared target
 * and death effect, the target regenerating one point per fixed step. The first test runs damage
 * through a halving calculation handler, then kills, deactivates and resurrects the target. The
 * second test dodges death with a full heal at zero health, then checks that DestroyOnDeath
 * destroys the target.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DamageTests : EngineTest
    {
        GameobjectData target;
        GameObject deathEffect;

        void LoadArena(bool destroyOnDeath)
        {
            LoadScene("Arena", () =>
            {
                var prefabs = new GameObject("Prefabs");
                // The inactive parent keeps the explosion template from running in the scene; the
                // assert below finds its clone.
                prefabs.SetActive(false);
                deathEffect = new GameObject("Explosion");
                deathEffect.transform.SetParent(prefabs.transform);
                target = Add<GameobjectData>("Target");
                target.transform.position = new Vector3(3, 4, 0);
                target.Healthregeneration_Second = 60; // one point each fixed step
                target.Manaregeneration_Second = 0;
                target.DestroyOnDeath = destroyOnDeath;
                target.DeathEffect = deathEffect;
                target.DeathEffectScale = 2;
            });
        }

        [Fact]
        public void Damage_goes_through_the_calculation_regeneration_is_clamped_and_death_deactivates()
        {
            LoadArena(destroyOnDeath: false);
            float damaged = 0;
            int killed = 0;
            target.OnDamageCalculation += e => e.Damage /= 2; // a resist
            target.OnDamaged += e => damaged = e.Damage;
            target.OnKilled.AddListener(() => killed++);

            // The handler halves 40 to 20, and the damaged event reports the halved 20.
            target.DoDamage(40, null);
            Assert.Equal(80, target.Health);
            Assert.Equal(20, damaged);
            EngineLoop.Step(Time.fixedDeltaTime);
            Assert.Equal(81, target.Health, 3);
            EngineLoop.Run(1f);
            // One second of regeneration would bring 81 past 100, but health stops at the maximum
            // of 100.
            Assert.Equal(100, target.Health);

            // Halved by the calculation handler, this is 100.25 against 100 health.
            target.DoDamage(200.5f, null); // just past its health, with a point of regeneration in the next fixed step
            EngineLoop.Step(Time.fixedDeltaTime);
            Assert.Equal(1, killed);
            Assert.False(target.gameObject.activeSelf);
            Assert.False(target.Alive);
            var effect = GameObject.Find("Explosion(Clone)");
            Assert.Equal(new Vector3(3, 4, 0), effect.transform.position);
            // The clone appears at the target's position (3, 4, 0) and at DeathEffectScale 2 on
            // each axis.
            Assert.Equal(Vector3.one * 2, effect.transform.localScale);

            target._Ressurect();
            Assert.True(target.Alive);
            // Resurrecting restores full health.
            Assert.Equal(target.MaxHealth, target.Health);
        }

        [Fact]
        public void A_full_heal_at_zero_health_dodges_death_and_DestroyOnDeath_destroys()
        {
            LoadArena(destroyOnDeath: true);
            int dodged = 0, healed = 0;
            target.OnDeathDodged.AddListener(() => dodged++);
            target.OnHealed.AddListener(() => healed++);

            target.DoDamage(100, null);
            // 100 damage leaves exactly 0 health; the heal in the same frame counts once as a
            // dodged death and once as a heal.
            target._HealFull();
            EngineLoop.Step(Frame);
            Assert.True(target && target.Alive);
            Assert.Equal((1, 1), (dodged, healed));

            target.DoDamage(1000, null);
            EngineLoop.Step(Frame);
            // Unity's overloaded == makes the destroyed target equal null after one frame.
            Assert.True(target == null);
        }
    }
}
