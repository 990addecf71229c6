/*
 * Checks bullets and enemies in play: the player's core firing pooled StandardBullet3D shots at a
 * target, swarm drones trading fire with the ship, and a hand-built BulletScript that spares its
 * owner and returns to its container's pool. The first two tests start in the host's first level
 * and wait on game state with RunUntil and time limits. The third builds a Range scene and calls
 * the launcher and Hit directly.
 */
using System.Linq;
using Host;
using Sollevik.MasterScene;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class WeaponTests : EngineTest
    {
        [Fact]
        public void The_players_core_fires_pooled_bullets_that_damage_the_target()
        {
            StartInFirstLevel();
            var player = GameObject.Find("Player").GetComponent<GameobjectData>();
            var target = GameObject.Find("Target").GetComponent<GameobjectData>();
            var launcher = player.GetComponentInChildren<BulletLauncher>();

            RunUntil(() => Object.FindObjectsOfType<StandardBullet3D>().Length > 0);
            // Exactly one bullet exists after the first shot. It must carry the player as owner,
            // take the player's layer and leave at the launcher's x.
            var bullet = Object.FindObjectsOfType<StandardBullet3D>().Single();
            Assert.Same(player, bullet.Owner);
            Assert.Equal(player.gameObject.layer, bullet.gameObject.layer);
            Assert.Equal(launcher.transform.position.x, bullet.transform.position.x, 0);
            GameObject impact = null;
            bullet.OnBulletImpact += hit => impact = hit;

            // One hit takes 10 health from 100, and the impact event reports the target.
            RunUntil(() => target.Health < 100);
            Assert.Equal(90, target.Health);
            Assert.Same(target.gameObject, impact);
            // The bullet must also sit in its container's inactive list.
            RunUntil(() => !bullet.gameObject.activeSelf, 0.1f); // in its next fixed steps
            Assert.Contains(bullet, bullet.Container.InactiveBulletList);

            // The next shot takes the same bullet from the pool, its values reset.
            RunUntil(() => bullet.gameObject.activeSelf);
            // A reused bullet starts again with currentLifetime equal to Lifetime.
            Assert.Equal(bullet.Lifetime, bullet.currentLifetime, 0);
            RunUntil(() => !target.gameObject.activeSelf);
            // Only one clone is ever made up to the target's death, so later shots reuse it, and
            // the player takes no damage.
            Assert.Single(Object.FindObjectsOfType<StandardBullet3D>(true), b => b.name.EndsWith("(Clone)"));
            Assert.Equal(100, player.Health);

            player._ForceKill();
            // _ForceKill deactivates the player at once.
            Assert.False(player.gameObject.activeSelf);
        }

        [Fact]
        public void The_swarm_drones_close_in_and_fire_at_the_ship_and_its_bullets_destroy_them()
        {
            StartInFirstLevel();
            var player = GameObject.Find("Player").GetComponent<GameobjectData>();
            GameobjectData shooter = null;
            // Records the origin of any hit on the player.
            player.OnDamaged += hit => shooter = hit.Origin;

            RunUntil(() => Object.FindObjectsOfType<EnemyAI>().Length > 1, 20f); // the host flies into a swarm zone
            var drone = Object.FindObjectsOfType<EnemyAI>().First();
            // Waits until some hit has reached the player.
            RunUntil(() => shooter, 5f);
            Assert.Same(player, drone._Target);
            Assert.Equal(AI_Priority.Attacking, drone._Priority);
            // The drone must be targeting the player, attacking and within 15 units, and the shot
            // must come from an EnemyAI.
            Assert.True(Vector3.Distance(drone.transform.position, player.transform.position) < 15);
            Assert.NotNull(shooter.GetComponent<EnemyAI>());
            Assert.True(player.Health < 100);

            RunUntil(() => !drone.gameObject.activeSelf, 6f); // the host turns the ship to it and fires
            // The drone is turned off once its health reaches zero or below, and the camera stays
            // 20 units from the player.
            Assert.True(drone.GetComponent<GameobjectData>().Health <= 0);
            Assert.Equal(20, Vector3.Distance(Camera.main.transform.position, player.transform.position), 0);
        }

        [Fact]
        public void A_bullet_spares_its_owner_and_expires_back_into_the_pool()
        {
            BulletLauncherController controller = null;
            GameobjectData ship = null, rock = null;
            LoadScene("Range", () =>
            {
                // The pool manager's root holds the pooled bullets.
                new GameObject("BulletManager").AddComponent<BulletPoolmanager>().root = new GameObject("Bullets");
                var template = Add<BulletScript>("Bullet", null, typeof(SphereCollider));
                // The inactive template is only copied. Its container names it as the prefab to
                // clone.
                template.gameObject.SetActive(false);
                template.Lifetime = 10;
                template.Damage = 7;
                template.Container = ScriptableObject.CreateInstance<BulletContainer>();
                template.Container.OriginalBulletPrefab = template;
                ship = Add<GameobjectData>("Ship");
                controller = Add<BulletLauncherController>("Gun", ship.transform);
                controller.Launcher = controller.gameObject.AddComponent<BulletLauncher>();
                controller.Launcher.Bullet = template;
                rock = Add<GameobjectData>("Rock");
            });
            EngineLoop.Step(Frame);

            controller._FireBullet();
            controller._FireBullet(); // still cooling down
            var bullets = Object.FindObjectsOfType<BulletScript>();
            // The second call made no bullet, so exactly one exists.
            var bullet = Assert.Single(bullets);
            // Hits on the ship and on its gun child leave the ship at 100.
            bullet.Hit(ship.gameObject);
            bullet.Hit(controller.gameObject);
            Assert.Equal(100, ship.Health);
            bullet.Hit(rock.gameObject);
            // A hit on another object takes the template's Damage of 7, leaving 93.
            Assert.Equal(93, rock.Health);

            // The bullet expires within one second of play and is then first in its container's
            // inactive list.
            RunUntil(() => !bullet.gameObject.activeSelf, 1f);
            Assert.Equal(bullet, bullet.Container.InactiveBulletList.Peek());
            bullet.Hit(rock.gameObject); // expired: no damage
            Assert.Equal(93, rock.Health);
        }
    }
}
