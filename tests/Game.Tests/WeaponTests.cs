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
            var bullet = Object.FindObjectsOfType<StandardBullet3D>().Single();
            Assert.Same(player, bullet.Owner);
            Assert.Equal(player.gameObject.layer, bullet.gameObject.layer);
            Assert.Equal(launcher.transform.position.x, bullet.transform.position.x, 0);
            GameObject impact = null;
            bullet.OnBulletImpact += hit => impact = hit;

            RunUntil(() => target.Health < 100);
            Assert.Equal(90, target.Health);
            Assert.Same(target.gameObject, impact);
            EngineLoop.Step(Frame);
            Assert.False(bullet.gameObject.activeSelf);
            Assert.Contains(bullet, bullet.Container.InactiveBulletList);

            // The next shot takes the same bullet from the pool, its values reset.
            RunUntil(() => bullet.gameObject.activeSelf);
            Assert.Equal(bullet.Lifetime, bullet.currentLifetime, 0);
            RunUntil(() => !target.gameObject.activeSelf);
            Assert.Single(Object.FindObjectsOfType<StandardBullet3D>(true), b => b.name.EndsWith("(Clone)"));
            Assert.Equal(100, player.Health);

            player._ForceKill();
            Assert.False(player.gameObject.activeSelf);
        }

        [Fact]
        public void A_bullet_spares_its_owner_and_expires_back_into_the_pool()
        {
            BulletLauncherController controller = null;
            GameobjectData ship = null, rock = null;
            LoadScene("Range", () =>
            {
                new GameObject("BulletManager").AddComponent<BulletPoolmanager>().root = new GameObject("Bullets");
                var template = Add<BulletScript>("Bullet", null, typeof(SphereCollider));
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
            var bullet = Assert.Single(bullets);
            bullet.Hit(ship.gameObject);
            bullet.Hit(controller.gameObject);
            Assert.Equal(100, ship.Health);
            bullet.Hit(rock.gameObject);
            Assert.Equal(93, rock.Health);

            RunUntil(() => !bullet.gameObject.activeSelf, 1f);
            Assert.Equal(bullet, bullet.Container.InactiveBulletList.Peek());
            bullet.Hit(rock.gameObject); // expired: no damage
            Assert.Equal(93, rock.Health);
        }
    }
}
