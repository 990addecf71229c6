/*
 * Drives a bullet launcher controller on a ship through its modifier components and checks the
 * bullets it leaves in the scene. Range builds a bullet pool and a prefab, a layer-8 ship, and a
 * gun whose launcher barrel sits one unit to its right. It runs each test's placement callback
 * before the scene finishes loading. Tests fire through _FireBullet and advance time with
 * EngineLoop to cross cooldowns, flight and the return to the pool; Bullets is how shots are
 * counted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LaunchModifierTests : EngineTest
    {
        [Fact]
        public void A_shot_spends_the_owners_mana_leaves_from_the_proxy_muzzle_and_is_refused_without_mana()
        {
            // The proxy is added inside the scene setup, so it is in place before the controller
            // starts.
            var (ship, gun) = Range((ship, gun) => gun.AddComponent<BulletLauncherProxy>());
            gun.transform.position = new Vector3(0, 2, 5);
            int shots = 0;
            gun.OnLaunchBullet.AddListener(() => shots++);
            // The first shot leaves 70 mana, so the ship starts at 100. A shot with 20 mana left
            // is refused, and exactly 30 is accepted and leaves 0.
            gun.ManaCost = 30;

            gun._FireBullet();
            Assert.True(Assert.Single(Bullets()).transform.position == new Vector3(0, 2, 0)); // the muzzle, not the barrel ahead of it
            Assert.Equal((70f, 1), (ship.Mana, shots));

            // One second passes so the first shot's cooldown is over; without it, a refusal for
            // lack of mana could not be told from one for cooldown.
            EngineLoop.Run(1);
            ship.Mana = 20;
            gun._FireBullet();
            Assert.Equal((20f, 1), (ship.Mana, shots));
            ship.Mana = 30; // a refused shot starts no cooldown; the exact cost is enough
            gun._FireBullet();
            Assert.Equal((0f, 2, 2), (ship.Mana, shots, Bullets().Length));
        }

        [Fact]
        public void Stat_modifiers_on_the_gun_and_the_ship_set_the_bullets_fields_and_stretch_the_cooldown()
        {
            var (ship, gun) = Range((ship, gun) =>
            {
                gun.AddComponent<BulletLauncherModifier_Health>().Health = 3;
                gun.AddComponent<BulletLauncherModifier_Lifetime>().LifetimeMinMax = new Vector2(150, 250);
                var velocity = ship.AddComponent<BulletLauncherModifier_Velocity>();
                (velocity.OverrideVelocity, velocity.Velocity, velocity.VelocityMultiplier) = (true, 40, 1.5f);
                ship.AddComponent<BulletLauncherModifier_Power>().Power = 2.5f;
                ship.AddComponent<BulletLauncherModifier_Cooldown>().CooldownMultiplier = 2;
            });

            gun._FireBullet();
            var bullet = Assert.Single(Bullets()); // the Power modifier's own shot, no default one
            // The Health modifier sets both health and max health to 3.
            Assert.Equal((3f, 3f, 2.5f), (bullet._ObjectData.Health, bullet._ObjectData.MaxHealth, bullet.Power));
            Assert.InRange(bullet.currentLifetime, 150, 250);
            // The velocity override of 40 times the multiplier of 1.5 gives a moveSpeed of 60.
            Assert.Equal((60f, Vector3.forward), (bullet.moveSpeed, bullet.angularDirection));

            // The 0.5 s cooldown times CooldownMultiplier 2 gives 1 s. At 0.9 s the shot is
            // refused, leaving one bullet; at 1.05 s a second bullet appears.
            EngineLoop.Run(0.9f);
            gun._FireBullet(); // the cooldown of 0.5 s is doubled
            int early = Bullets().Length;
            EngineLoop.Run(0.15f);
            gun._FireBullet();
            Assert.Equal((1, 2), (early, Bullets().Length));
        }

        [Fact]
        public void Multi_shot_fans_its_bullets_about_z_with_graded_power_and_adds_one_per_proxy()
        {
            var (ship, gun) = Range((ship, gun) => gun.AddComponent<BulletLauncherModifier_MultiProjectile>());
            gun.transform.rotation = Quaternion.Euler(0, 0, 10);
            var side = Add<BulletLauncherProxy>("Side", ship.transform);
            side.transform.localPosition = new Vector3(0, -3, 0);
            (side.Offset, side.DirectionOffset) = (Vector3.up, new Vector3(0, 2, 0));
            var multi = gun.GetComponent<BulletLauncherModifier_MultiProjectile>();
            (multi.Bullets, multi.DistributionAngle, multi.Power, multi.Power_Falloff, multi.Launchers) = (3, 20, 4, 0.5f, new[] { side });

            gun._FireBullet();
            Assert.Equal(4, Bullets().Length);
            // Each expected triple must match exactly one live bullet, within 0.1° of rotation, so
            // no two bullets fill the same place in the fan.
            foreach (var (angle, power, y) in new[] { (-10f, 2f, 0f), (10f, 4f, 0f), (30f, 2f, 0f), (90f, 2f, -2f) })
                Assert.Single(Bullets(), b => Quaternion.Angle(b.transform.rotation, Quaternion.Euler(0, 0, angle)) < 0.1f
                    && b.Power == power && b.transform.position == new Vector3(0, y, 0));
        }

        [Fact]
        public void Sinus_and_jitter_make_the_path_wobble_and_the_pooled_bullet_flies_straight_without_them()
        {
            var (ship, gun) = Range((ship, gun) => gun.AddComponent<BulletLauncherModifier_Sinus>());
            var sinus = gun.GetComponent<BulletLauncherModifier_Sinus>();
            (sinus.Amplitude, sinus.Frequency) = (0.2f, 20);
            // Fires with the modifiers in place now and follows the bullet back into the pool: did its height go up and down?
            BulletScript bullet = null;
            // Fires once and steps frame by frame until the bullet goes inactive, recording its
            // height. It reports a wobble only when consecutive heights both rose and fell by more
            // than 1e-3.
            bool Wobbles()
            {
                // UpdateModifiers runs first, so a modifier just destroyed or added takes effect
                // on this shot.
                gun.UpdateModifiers();
                gun._FireBullet();
                bullet = Bullets().Single();
                var y = new List<float>();
                while (bullet.gameObject.activeSelf) { EngineLoop.Step(Frame); y.Add(bullet.transform.position.y); }
                var rises = y.Zip(y.Skip(1), (h, next) => next - h).ToList();
                return rises.Any(d => d > 1e-3f) && rises.Any(d => d < -1e-3f);
            }

            Assert.True(Wobbles());
            var first = bullet;
            Object.DestroyImmediate(sinus);
            Assert.False(Wobbles());
            var jitter = gun.gameObject.AddComponent<BulletLauncherModifier_Jitter>();
            (jitter.JitterMin, jitter.JitterMax) = (0.1f, 0.2f);
            Assert.True(Wobbles());
            Object.DestroyImmediate(jitter);
            Assert.False(Wobbles());
            // Every shot reused the same pooled instance, so a reused bullet must not keep the
            // sinus or jitter behaviour of an earlier shot.
            Assert.Same(first, bullet);
        }

        [Fact]
        public void Trails_and_forks_spawn_pooled_bullets_mid_flight_with_the_shooters_owner_and_layer()
        {
            var (ship, gun) = Range((ship, gun) => gun.AddComponent<BulletLauncherModifier_Trail>());
            var trail = gun.GetComponent<BulletLauncherModifier_Trail>();
            (trail.MaxTrails, trail.TrailFrequency, trail.BulletContainer) = (3, 5, gun.Launcher.Bullet.Container);
            trail.Parameters = new BulletLauncherModifier_Trail.TrailParameters { ForkPowerScale = 0.5f, ForkLifetimeScale = 0.5f, ForkLifeScale = 1 };
            var counts = new List<int>();
            // Records the active bullet count after each fixed step; a rise between two entries
            // marks a spawn.
            void Steps(int n) { for (int i = 0; i < n; i++) { EngineLoop.Step(Time.fixedDeltaTime); counts.Add(Bullets().Length); } }

            gun._FireBullet();
            Steps(30);
            Object.DestroyImmediate(trail);
            var fork = gun.gameObject.AddComponent<BulletLauncherModifier_Fork>();
            fork.Probability = new AnimationCurve(new Keyframe(0.05f, 0), new Keyframe(0.06f, 1)); // certain from the 5th step
            fork.MaxForks = 2;
            fork.ForkParameters = new ForkParameters { ForkPowerScale = 0.5f, ForkLifetimeScale = 1, ForkLifeScale = 1 };
            gun.UpdateModifiers();
            gun._FireBullet();
            Steps(20);

            // Trails every 5 steps, 3 at most; then the forking shot (index 30) forks twice, and its forks do not fork.
            Assert.Equal(new[] { 5, 10, 15, 30, 34, 35 }, Enumerable.Range(1, 49).Where(i => counts[i] > counts[i - 1]));
            // Every bullet, whether shot, trail or fork, carries the ship as owner and origin and
            // the ship's layer 8.
            Assert.All(Bullets(), b => Assert.Equal((ship, ship, 8), (b.Owner, b.Origin, b.gameObject.layer)));
            // Five bullets at power 0.5, matching the three trails and the two forks scaled by a
            // power factor of 0.5.
            Assert.Equal(5, Bullets().Count(b => b.Power == 0.5f));
        }

        // A bullet pool and prefab, a ship (layer 8) with a gun whose launcher sits in a barrel one unit ahead.
        static (GameobjectData ship, BulletLauncherController gun) Range(System.Action<GameObject, GameObject> place)
        {
            GameobjectData ship = null;
            BulletLauncherController gun = null;
            LoadScene("Range", () =>
            {
                BulletPool();
                var bullet = BulletPrefab<StandardBullet3D>(typeof(Rigidbody));
                bullet.GetComponent<Rigidbody>().isKinematic = true;
                ship = Add<GameobjectData>("Ship");
                ship.gameObject.layer = 8;
                gun = Add<BulletLauncherController>("Gun", ship.transform);
                gun.Launcher = Add<BulletLauncher>("Barrel", gun.transform);
                // This one-unit offset is what lets the proxy test tell the barrel apart from the
                // muzzle.
                gun.Launcher.transform.localPosition = Vector3.right;
                gun.Launcher.Bullet = bullet;
                place(ship.gameObject, gun.gameObject);
            });
            return (ship, gun);
        }

        /// <summary>
        /// FindObjectsOfType skips inactive objects, so bullets returned to the pool drop out of
        /// the count.
        /// </summary>
        static BulletScript[] Bullets() => Object.FindObjectsOfType<BulletScript>();
    }
}
