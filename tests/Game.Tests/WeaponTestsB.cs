// Shooting star, lightning bolt, laser, anti-phaser and charge ray, each from its button (Fire2, the
// barrier on Fire1) through its weapon slot on the example's player to an enemy held still in front.
using System.Linq;
using AlteDex;
using Example;
using MyGame;
using ParticleBulletSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WeaponTestsB
    {
        static gCon g => gCon.inst;

        // Stage 1 with its spawners off and enemies gone, `weapon` on Fire2 (a level up first if asked), an enemy ahead.
        static EnemyHealth Arm(int weapon, float ahead = 8f, bool levelUp = false, int difficulty = 0)
        {
            TestGame.Stage(difficulty, 1.2f);
            GameObject.Find("Waves").SetActive(false); // which starts the boss spawner
            GameObject.Find("BossSpawner").SetActive(false);
            g.enemyPool.DespawnAll();
            if (levelUp) g.weaponSelector.GetWeapon(weapon);
            g.nowFire1 = Player.Barrier;
            g.nowFire2 = weapon;
            g.weaponsParent.SetActive(false);
            g.weaponsParent.SetActive(true);
            g.weaponSelector.gameObject.SetActive(false);
            g.weaponSelector.gameObject.SetActive(true);
            return Target(ahead);
        }

        static EnemyHealth Target(float ahead)
        {
            Transform t = g.enemyPool.Spawn(Prefabs.Get().zakoA[0], g.playerTr.position + Vector3.forward * ahead, Quaternion.identity);
            t.GetComponent<ZakoA>().enabled = false;
            t.GetComponent<Rigidbody>().velocity = Vector3.zero;
            return t.GetComponent<EnemyHealth>();
        }

        static T[] Live<T>() where T : Component { return g.bulletPool.GetComponentsInChildren<T>(); }
        static int Refusals() { return g.soundPool.GetPrefabPool(g.uiSound2).spawned.Count; }

        // An enemy bullet (system 2) from `from` straight down the screen.
        static void EnemyShot(EnemyHealth from)
        {
            Transform gun = from.transform.Find("Gun");
            gun.rotation = Quaternion.LookRotation(Vector3.back);
            ParticleManager.manager.Emit_OneShot(2, gun, 10f, 0.5f);
        }

        [Fact]
        public void ShootingStarHeldGrowsOnItemsAndReleasedSmashesTheEnemy()
        {
            EnemyHealth e = Arm(Player.ShootingStar);
            g.item = 20;
            Input.SetButton("Fire2", true);
            Host.Run(0.5f);
            ShootingStarBullet star = Live<ShootingStarBullet>().Single();
            Assert.InRange(star.transform.localScale.x, 1.4f, 1.6f);
            Assert.Equal(g.playerTr.position.z + 1f, star.transform.position.z, 1);
            Assert.InRange(g.item, 15u, 17u); // 1 to spawn, then 1 each 0.1 s after 0.2 s free
            Assert.Equal(30.0, e.health);
            Input.SetButton("Fire2", false);
            Assert.True(TestGame.RunUntil(() => !e.gameObject.activeSelf, 1f));
            Assert.True(star.fired);
            Assert.True(star.rb.velocity.z > 20f);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void ShootingStarRules_LevelPrice_DoubleFire_LaunchOnEmpty_ShieldsWhileHeld()
        {
            // Level 2: spawning costs 2; bullets on the held star cost it damage / (scale * level), shown by its shell.
            EnemyHealth e = Arm(Player.ShootingStar, 6f, levelUp: true);
            g.item = 10;
            Input.SetButton("Fire2", true);
            Host.Frame();
            Assert.Equal(8u, g.item);
            ShootingStarBullet star = Live<ShootingStarBullet>().Single();
            EnemyShot(e);
            Assert.True(TestGame.RunUntil(() => star.health < star.healthMax, 1f));
            float scale = star.transform.localScale.magnitude;
            Assert.Equal(star.healthMax - 10f / (scale * 2f), star.health, 0);
            Assert.Equal(100f, g.playerHealth.health);
            Assert.Same(g.damageWireMat[g.GetWireColorNum(star.health / star.healthMax)], star.colorChanger.rend[0].sharedMaterial);
            // Out of items while held: launched by itself.
            Assert.True(TestGame.RunUntil(() => star.fired, 2f));
            Assert.Equal(0u, g.item);
            Assert.True(star.rb.velocity.z > 0f);
            // No items: the press is refused and nothing spawns.
            Input.SetButton("Fire2", false);
            Host.Frame();
            int refused = Refusals(), stars = Live<ShootingStarBullet>().Length;
            Input.SetButton("Fire2", true);
            Host.Frame();
            Assert.Equal(refused + 1, Refusals());
            Assert.Equal(stars, Live<ShootingStarBullet>().Length);

            // Double fire (the star on both buttons, both held): grows three times as fast, costs 3 a tick.
            Arm(Player.ShootingStar);
            g.nowFire1 = Player.ShootingStar;
            g.item = 50;
            Input.SetButton("Fire1", true);
            Input.SetButton("Fire2", true);
            Host.Run(0.5f);
            ShootingStarBullet star2 = Live<ShootingStarBullet>().Single();
            Assert.InRange(star2.transform.localScale.x, 2.3f, 2.7f);
            Assert.InRange(g.item, 40u, 43u);

            // Worn down while held, an enemy bullet destroys it: it shatters at its place with its spin and
            // velocity, and goes back to the pool at scale 1.
            star2.health = 1f;
            EnemyShot(Target(8f));
            Vector3 at = star2.transform.position, v = star2.rb.velocity, spin = star2.rb.angularVelocity;
            Assert.True(TestGame.RunUntil(() => { if (star2.gameObject.activeSelf) { at = star2.transform.position; v = star2.rb.velocity; spin = star2.rb.angularVelocity; } return !star2.gameObject.activeSelf; }, 1f));
            Assert.Equal(Vector3.one, star2.transform.localScale);
            Assert.Contains(star2.transform, g.bulletPool.GetPrefabPool(g.shootingStar.prefab).despawned);
            Rigidbody shatter = g.effectPool.GetPrefabPool(star2.explosionPrefab).spawned.Single().GetComponent<Rigidbody>();
            Assert.Equal(at, shatter.position);
            Assert.Equal(v, shatter.velocity);
            Assert.True(spin.y > 1f);
            Assert.Equal(spin, shatter.angularVelocity);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void LightningBoltSpendsItemsOnPressAndReleaseAndStrikesFromBehindTheEnemyOrBoss()
        {
            EnemyHealth e = Arm(Player.Lightning);
            Vector3 at = e.tr.position;
            g.item = 20;
            Input.SetButton("Fire2", true);
            Host.Frame();
            Assert.Equal(15u, g.item);
            ChargeShotRay bolt = Live<ChargeShotRay>().Single();
            Assert.Equal(at - Vector3.forward * 20f, bolt.transform.position);
            Assert.True(TestGame.RunUntil(() => !e.gameObject.activeSelf, 0.2f));
            // Released: a second bolt for 5 more; with no enemy left it lands near the ship.
            Input.SetButton("Fire2", false);
            Host.Frame();
            Assert.Equal(10u, g.item);
            Vector3 second = Live<ChargeShotRay>().Single(b => b != bolt).transform.position;
            Assert.InRange(second.x, -5f, 4f);
            Assert.InRange(second.z, -5f, -1f);
            Host.Run(0.4f);
            Assert.Empty(Live<ChargeShotRay>());
            // Too few items: refused, no bolt.
            g.item = 4;
            int refused = Refusals();
            Input.SetButton("Fire2", true);
            Host.Frame();
            Assert.Equal(4u, g.item);
            Assert.Equal(refused + 1, Refusals());
            Assert.Empty(Live<ChargeShotRay>());

            // The bosses that stages 1 and 3 spawn (BossA, BossC) take power / rank from each strike too.
            foreach (int stage in new[] { 1, 3 })
            {
                TestGame.Quiet(0, stage, w => w.nextObject[0].SetActive(true)); // the stage's own boss spawner
                EnemyHealth boss = g.sc.bossSpawned.Single().GetComponent<EnemyHealth>();
                g.nowFire2 = Player.Lightning;
                Host.Run(3f);
                g.item = 20;
                double full = boss.health;
                Input.SetButton("Fire2", true);
                Assert.True(TestGame.RunUntil(() => boss.health < full, 0.3f));
                Assert.Equal(full - g.lightningBolt.power / g.rank, boss.health, 3);
                Input.SetButton("Fire2", false);
            }
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void LaserHeldPaysGaugePerShotAndBurnsTheEnemyDown()
        {
            EnemyHealth e = Arm(Player.Laser);
            g.rc.evade = 100f;
            Input.SetButton("Fire2", true);
            Host.Frame();
            Assert.Equal(30.0 - 10.0 / g.rank, e.health, 3);
            Assert.Equal(90f, g.rc.evade);
            Assert.True(TestGame.RunUntil(() => !e.gameObject.activeSelf, 1f));
            Assert.Equal(70f, g.rc.evade);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void LaserPiercesWhatItDestroys_HitsWhatTouchesItsGun_LevelRaisesDamageAndPrice()
        {
            EnemyHealth front = Arm(Player.Laser, 6f, levelUp: true), back = Target(10f);
            front.health = 5;
            g.rc.evade = 100f;
            Input.SetButton("Fire2", true);
            Host.Frame();
            Assert.False(front.gameObject.activeSelf);
            Assert.Equal(30.0 - 20.0 / g.rank, back.health, 3);
            Assert.Equal(80f, g.rc.evade);

            // An enemy over the gun: the sphere cast starts inside it; the line cast back finds it.
            EnemyHealth touching = Arm(Player.Laser, 1f);
            g.rc.evade = 100f;
            Input.SetButton("Fire2", true);
            Host.Frame();
            Assert.Equal(30.0 - 10.0 / g.rank, touching.health, 3);
        }

        [Fact]
        public void LaserRefusesWithTooLittleGaugeOrWhenBrokenAndLeftOnItsButton()
        {
            Arm(Player.Laser);
            g.rc.evade = 5f;
            int refused = Refusals();
            Input.SetButton("Fire2", true);
            Host.Frame();
            Assert.True(Refusals() > refused);
            Assert.Empty(Live<PlayerLaser>());
            Input.SetButton("Fire2", false);

            // Broken while on Fire2; picking a weapon for Fire1 on the wheel switches the laser's slot back on.
            g.weaponSelector.WeaponBreak(Player.Laser);
            Input.SetButton("WeaponSelect", true);
            Input.SetAxis("Vertical", 1f);
            Host.Frame();
            Input.SetButton("Fire1", true);
            Host.Frame();
            Input.SetButton("Fire1", false);
            Input.SetButton("WeaponSelect", false);
            Input.SetAxis("Vertical", 0f);
            Host.Run(0.2f);
            Assert.Equal(Player.PlasmaGun, g.nowFire1);
            Assert.True(g.weapons[Player.Laser].activeSelf);
            g.rc.evade = 100f;
            refused = Refusals();
            Input.SetButton("Fire2", true);
            Host.Frame();
            Assert.Equal(refused + 1, Refusals());
            Assert.Equal(100f, g.rc.evade);
            Assert.Empty(Live<PlayerLaser>());
        }

        [Fact]
        public void AntiPhaserPaysGaugeAdvancesWidensAndBlocksEnemyBulletsUntilWornOut()
        {
            EnemyHealth e = Arm(Player.AntiPhaser);
            g.rc.evade = 100f;
            Input.SetButton("Fire2", true);
            Host.Run(0.4f);
            Assert.Equal(95f, g.rc.evade);
            MyGame.AntiPhaser wall = Live<MyGame.AntiPhaser>().Single();
            Assert.Equal(g.playerTr.position.z + 3f, wall.transform.position.z, 3);
            Assert.Equal(new Vector3(3f, 1f, 1f), wall.transform.localScale);
            for (int i = 0; i < 5; i++)
            {
                EnemyShot(e);
                Host.Run(0.15f);
            }
            Assert.True(TestGame.RunUntil(() => !wall.gameObject.activeSelf, 1f));
            Assert.Equal(100f, g.playerHealth.health);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void AntiPhaserLevelRaisesPriceAndHealth_OnePerPress_RefusedWithoutGauge()
        {
            Arm(Player.AntiPhaser, levelUp: true);
            g.rc.evade = 15f;
            Input.SetButton("Fire2", true);
            Host.Run(0.3f);
            Assert.Equal(5f, g.rc.evade);
            Assert.Equal(100f, Live<MyGame.AntiPhaser>().Single().health);
            Input.SetButton("Fire2", false);
            Host.Frame();
            int refused = Refusals();
            Input.SetButton("Fire2", true);
            Host.Frame();
            Assert.Equal(refused + 1, Refusals());
            Assert.Single(Live<MyGame.AntiPhaser>());
        }

        [Fact]
        public void ChargeRayFromThePoolSendsRayDamageOnceThenPerSecondSizesItsLineAndDespawns()
        {
            // Nothing in src spawns gCon.chargeRayPrefab; spawned as the pool holds it, the ray does its part.
            EnemyHealth e = Arm(Player.Barrier);
            g.plasmaGun.nowRayDamage = 10f;
            Transform ray = g.bulletPool.Spawn(g.chargeRayPrefab, g.playerTr.position, Quaternion.identity);
            Host.Frame();
            Assert.Equal(30.0 - 10.0 / g.rank, e.health, 3);
            Assert.Equal(7.4f, ray.GetComponent<LineRenderer>().GetPosition(1).z, 2);
            Host.Run(0.2f);
            Assert.InRange(e.health, 30.0 - 12.5 / g.rank, 30.0 - 11.5 / g.rank);
            Host.Run(0.15f);
            Assert.False(ray.gameObject.activeSelf);
        }
    }
}
