/*
 * Builds a range scene with the bullet pool and fires pooled bullets at walls and ships. The tests
 * check how each bullet kind moves, hits and dies, and how a reused bullet picks its friend or foe
 * look from its launcher's layer. They also check how launcher power scales damage and size, and
 * how a particle spray damages only what it reaches. Range creates the pool before running the
 * test's own build step.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ProjectileTests : EngineTest
    {
        // A scene with the bullet pool; build places the rest.
        static void Range(Action build) => LoadScene("Range", () => { BulletPool(); build(); });

        /// <summary>
        /// Returns the component it moved, so creation and placement fit into one expression.
        /// </summary>
        static T At<T>(T component, Vector3 position) where T : Component
        {
            component.transform.position = position;
            return component;
        }

        /// <summary>
        /// Walls stand at x 3, one per row y, each with the collider type passed in.
        /// </summary>
        static GameobjectData Wall(float y, Type collider) => At(Add<GameobjectData>("Wall", null, collider), new Vector3(3, y, 0));

        /// <summary>
        /// The layer is set on the ship, which is the gun's parent; friend and foe ships get
        /// different layers.
        /// </summary>
        static BulletLauncher Gun(BulletScript bullet, int layer)
        {
            var gun = Add<BulletLauncher>("Gun", Add<GameobjectData>("Ship").transform);
            gun.transform.parent.gameObject.layer = layer;
            gun.Bullet = bullet;
            return gun;
        }

        [Fact]
        public void Each_bullet_kind_flies_and_meets_a_wall_as_its_kind_does()
        {
            BulletScript[] bullets = null;
            GameobjectData[] walls = null;
            Range(() =>
            {
                var standard = BulletPrefab<StandardBullet3D>(typeof(Rigidbody), typeof(SphereCollider));
                // A kinematic body isn't moved by physics, and a trigger collider reports contact
                // without a physical collision.
                standard.GetComponent<Rigidbody>().isKinematic = standard.GetComponent<SphereCollider>().isTrigger = true;
                // The impact effect sits beside the prefab, under its parent, and the expiration
                // effect sits inside it.
                standard._ImpactEffect = Add<ParticleSystem>("Impact", standard.transform.parent);
                standard._ExpirationEffect = Add<ParticleSystem>("Fizzle", standard.transform);
                var physical = BulletPrefab<PhysicalBullet3D>(typeof(Rigidbody), typeof(SphereCollider));
                physical.GetComponent<Rigidbody>().useGravity = false;
                var flat = BulletPrefab<StandardBullet2D>(typeof(Rigidbody2D), typeof(CircleCollider2D));
                flat.GetComponent<Rigidbody2D>().isKinematic = flat.GetComponent<CircleCollider2D>().isTrigger = true;
                var bouncer = BulletPrefab<PhysicalBullet2D>(typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(MoveToCollisionPoint));
                bullets = new BulletScript[] { standard, physical, flat, bouncer };
                walls = new[] { Wall(0, typeof(BoxCollider)), Wall(3, typeof(BoxCollider)), Wall(6, typeof(BoxCollider2D)), Wall(9, typeof(BoxCollider2D)) };
            });
            // Bullet i spawns at y 3·i, level with wall i, so bullets 0 to 3 meet the walls at y
            // 0, 3, 6 and 9.
            bullets = bullets.Select((b, i) => BulletPoolmanager.getSingleton.GenerateBullet(b, new Vector3(0, 3 * i), Quaternion.identity)).ToArray();
            EngineLoop.Step(Frame);
            Assert.All(bullets, b => Assert.True(b.transform.position.x > 0, b.name + " does not move"));

            // The 2D physical one jumps to the contact point; the plain ones die at the wall, the physical ones stay (the 2D one pushed on).
            RunUntil(() => walls[3].Health < 100, 1);
            // A 1-unit box centred at x 3 has its near face at 2.5. The bullet that moves to the
            // collision point is expected there.
            Assert.Equal(2.5f, bullets[3].transform.position.x, 3);
            RunUntil(() => walls.All(w => w.Health < 100), 1);
            EngineLoop.Run(2 * Frame);
            // Each wall drops from 100 to 90, so each takes exactly one hit, including from the
            // physical bullets that stay alive.
            Assert.All(walls, w => Assert.Equal(90, w.Health));
            Assert.Equal(new[] { false, true, false, true }, bullets.Select(b => b.gameObject.activeSelf));
            Assert.True(bullets[3].GetComponent<Rigidbody2D>().velocity.x > 0);
            // The hit plays the impact effect, the death the expiration effect where the bullet died.
            Assert.True(Object.FindObjectsOfType<ParticleSystem>().Single(p => p.name == "Impact(Clone)").isPlaying);
            Assert.True(bullets[0]._ExpirationEffect.isPlaying);
            // The expiration effect stays at the same 2.5 face where the standard bullet died.
            Assert.Equal(2.5f, bullets[0]._ExpirationEffect.transform.position.x, 3);
        }

        [Fact]
        public void A_pooled_bullet_shows_the_friendly_look_for_a_friendly_layer_and_the_enemy_look_for_another()
        {
            BulletLauncher friend = null, foe = null;
            Range(() =>
            {
                var prefab = BulletPrefab<BulletScript>();
                prefab.Lifetime = 3;
                var look = prefab.gameObject.AddComponent<FriendFoeDifference>();
                look.friendly = Add<MeshRenderer>("Friendly", prefab.transform).gameObject;
                look.enemy = Add<MeshRenderer>("Enemy", prefab.transform).gameObject;
                // Only bit 8 is set. The friend's ship is on layer 8 and the foe's on 9.
                look.friendlyfilter = 1 << 8;
                (friend, foe) = (Gun(prefab, 8), Gun(prefab, 9));
            });

            var bullet = friend._LaunchBullet();
            var shown = bullet.GetComponent<FriendFoeDifference>();
            EngineLoop.Step(Frame);
            Assert.Equal((true, false), (shown.friendly.activeSelf, shown.enemy.activeSelf));

            RunUntil(() => !bullet.gameObject.activeSelf, 1);
            // The pool hands the same inactive bullet to the foe, so the next assert checks that
            // the look is chosen anew on reuse.
            Assert.Same(bullet, foe._LaunchBullet());
            EngineLoop.Step(Frame);
            Assert.Equal((false, true), (shown.friendly.activeSelf, shown.enemy.activeSelf));
        }

        [Fact]
        public void The_launchers_power_scales_the_size_and_damage_of_its_bullets()
        {
            BulletLauncher gun = null;
            Range(() =>
            {
                var prefab = BulletPrefab<BulletScript>();
                prefab.gameObject.AddComponent<BulletPowerDamage>();
                prefab.gameObject.AddComponent<BulletPowerScale>().ScaleFactor = 0.5f;
                gun = Gun(prefab, 8);
                gun.power = 2;
            });

            var bullet = gun._LaunchBullet();
            // With power 2 and ScaleFactor 0.5, the bullet is expected to deal 20 and to have a
            // scale of 2 on each axis.
            Assert.Equal(20, bullet.Damage);
            Assert.Equal(Vector3.one * 2, bullet.transform.localScale);

            var turret = Add<BulletLauncher>("Turret"); // needs no owner and has none
            (turret.Bullet, turret.requiresowner) = (gun.Bullet, false);
            Assert.Null(turret._LaunchBullet().Owner);
        }

        [Fact]
        public void A_particle_spray_damages_what_it_hits_once_per_collision_and_passes_over_its_owner()
        {
            GameobjectData ship = null, rock = null;
            BulletParticle spray = null;
            Range(() =>
            {
                ship = Add<GameobjectData>("Ship");
                // The hull at z 2 lies between the spray at the ship's origin and the rock at z 5.
                At(Add<SphereCollider>("Hull", ship.transform), new Vector3(0, 0, 2));
                spray = Add<BulletParticle>("Spray", ship.transform, typeof(ParticleSystem));
                (spray.BulletParticleSystem, spray.Owner, spray.Damage) = (spray.GetComponent<ParticleSystem>(), ship, 4);
                rock = At(Add<GameobjectData>("Rock", null, typeof(SphereCollider)), new Vector3(0, 0, 5));
            });

            spray.BulletParticleSystem.Play();
            // With the hull in place, neither ship nor rock loses health; the ship is spared
            // because it owns the spray.
            EngineLoop.Run(0.5f);
            Assert.Equal((100f, 100f), (ship.Health, rock.Health));

            ship.transform.Find("Hull").gameObject.SetActive(false);
            RunUntil(() => rock.Health < 100, 1);
            // The rock takes damage 4 exactly once: 100 − 4 = 96.
            Assert.Equal(96, rock.Health);
        }
    }
}
