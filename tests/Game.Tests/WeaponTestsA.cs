// Normal shot, plasma gun, phaser, auto aim and homing missiles on the example's player.
using System;
using Example;
using MyGame;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test arms the ship with Arm, places still targets with Target, presses buttons with
    /// Hold or Tap, and counts live bullets of one prefab with Live.
    /// </summary>
    public class WeaponTestsA
    {
        // Stage 1 with its waves kept from starting, the ship shown and the given wheel slots on Fire1 and Fire2; the
        // wheel is shown again so that only the owned, equipped slots are out, as at stage start.
        static gCon Arm(int difficulty, int fire1, int fire2)
        {
            // Zero seconds of running, so the Waves object can be caught and switched off before
            // it spawns anything.
            gCon g = TestGame.Stage(difficulty, 0f);
            GameObject waves = null;
            Assert.True(TestGame.RunUntil(() => (waves = GameObject.Find("Waves")) != null, 5f));
            waves.GetComponent<EnemySpawner>().nextObject = new GameObject[0]; // stopping it would start the boss
            waves.SetActive(false);
            // The weapons parent turning active marks the ship being out.
            Assert.True(TestGame.RunUntil(() => g.weaponsParent.activeInHierarchy, 5f));
            g.nowFire1 = fire1;
            g.nowFire2 = fire2;
            // Toggling the wheel makes it apply the new Fire1 and Fire2 slots.
            g.weaponSelector.gameObject.SetActive(false);
            g.weaponSelector.gameObject.SetActive(true);
            return g;
        }

        // An example enemy (ZakoA, 30 health) from the Enemy pool at the ship plus (x, 0, z), held still.
        static EnemyHealth Target(float x, float z)
        {
            Transform t = gCon.inst.enemyPool.Spawn(Prefabs.Get().zakoA[0], gCon.inst.playerTr.position + new Vector3(x, 0f, z), Quaternion.identity);
            // Disabling the enemy's movement script and zeroing its velocity keep it at the given
            // offset from the ship.
            t.GetComponent<ZakoA>().enabled = false;
            t.GetComponent<Rigidbody>().velocity = Vector3.zero;
            return t.GetComponent<EnemyHealth>();
        }

        /// <summary>
        /// The number of instances of this prefab currently spawned in the bullet pool.
        /// </summary>
        static int Live(GameObject prefab) { return gCon.inst.bulletPool.GetPrefabPool(prefab).spawned.Count; }

        /// <summary>
        /// Holds the button until the condition holds or the time runs out, then releases it. One
        /// more frame is run so the release is seen. Returns whether the condition held.
        /// </summary>
        static bool Hold(string button, float seconds, Func<bool> until)
        {
            Input.SetButton(button, true);
            bool held = TestGame.RunUntil(until, seconds);
            Input.SetButton(button, false);
            Host.Frame();
            return held;
        }

        // Presses the button for one frame.
        static void Tap(string button)
        {
            Input.SetButton(button, true);
            Host.Frame();
            Input.SetButton(button, false);
            Host.Frame();
        }

        // The slot taken off and put back, as the wheel does: its OnEnable reads the weapon's level.
        static void Reequip(gCon g, int slot)
        {
            g.weapons[slot].SetActive(false);
            g.weapons[slot].SetActive(true);
        }

        [Fact]
        public void NormalShotOnFire1ShootsDownTheEnemyAhead()
        {
            gCon g = Arm(0, Player.Barrier, Player.Barrier);
            EnemyHealth e = Target(0f, 8f);
            Assert.True(Hold("Fire1", 2f, () => e.death));
            Assert.True(g.score > 0);
            // The ship takes no damage from its own normal shot.
            Assert.Equal(100f, g.playerHealth.health);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void PlasmaGunOnFire2ShootsDownTheEnemyAhead()
        {
            gCon g = Arm(0, Player.Barrier, Player.PlasmaGun);
            EnemyHealth e = Target(0f, 8f);
            Assert.True(Hold("Fire2", 2f, () => e.death));
            Assert.True(g.score > 0);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void PhaserOnShotButtonShootsDownTheEnemyAheadAndSparesTheShip()
        {
            gCon g = Arm(0, Player.Barrier, Player.Barrier);
            EnemyHealth e = Target(0f, 8f);
            Assert.True(Hold("Shot", 2f, () => e.death));
            Assert.Equal(100f, g.playerHealth.health);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void AutoAimAimsEachGunAtTheNearestEnemyOnItsSide()
        {
            gCon g = Arm(0, Player.Barrier, Player.AutoAim);
            // Near is on the left (−3, 4). Far (5, 10) and behind (6, 14) are on the right, with
            // behind the farther of the two.
            EnemyHealth near = Target(-3f, 4f), far = Target(5f, 10f), behind = Target(6f, 14f);
            // 1000 health keeps the near enemy alive while the left gun hits it.
            near.health = 1000;
            // The right gun passes over the nearer enemy on the left and the farther one on its own side.
            Assert.True(Hold("Fire2", 1f, () => far.death));
            Assert.True(near.health < 1000);
            // The farther right enemy keeps its full 30.
            Assert.Equal(30, behind.health);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void HomingMissilesOnPressAndReleaseEachSteerToTheirOwnTarget()
        {
            gCon g = Arm(0, Player.Barrier, Player.Missiles);
            // One target on each side, 6 units out.
            EnemyHealth right = Target(6f, 8f), left = Target(-6f, 8f);
            uint items = g.item;
            Tap("Fire2");
            // One tap costs two items.
            Assert.Equal(items - 2, g.item);
            Assert.True(TestGame.RunUntil(() => right.death && left.death, 3f));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void CollectedPowerUpItemsAddGunsAndOverflowIntoScoreAndAGuardBreakTakesAStageAway()
        {
            gCon g = Arm(0, Player.Barrier, Player.Barrier);
            NormalShot n = g.normalShot;
            Stage1 s = UnityEngine.Object.FindObjectOfType<Stage1>();
            // The peak number of live normal shots over 60 frames of Fire1, after which it waits
            // for all shots to clear.
            int Most()
            {
                int most = 0;
                Input.SetButton("Fire1", true);
                for (int i = 0; i < 60; i++) { Host.Frame(); most = Math.Max(most, Live(n.prefab)); }
                Input.SetButton("Fire1", false);
                TestGame.RunUntil(() => Live(n.prefab) == 0, 6f);
                return most;
            }
            // The stage drops the item ahead; the ship waits in its lane until it lands.
            void Collect()
            {
                s.PowerUpItem();
                Transform item = g.itemPool.GetPrefabPool(s.powerUpItem).spawned[0];
                g.playerTr.position = new Vector3(item.position.x, 0f, g.playerTr.position.z);
                Assert.True(TestGame.RunUntil(() => !item.gameObject.activeSelf, 15f));
            }
            // Peaks of 5, then 10, then 15 after each collected item.
            Assert.Equal(5, Most());
            Collect();
            Assert.Equal(10, Most());
            Collect();
            Assert.Equal(15, Most());
            long score = g.score;
            // A fourth item at the top power leaves power at 2 and adds 5000 to the score instead.
            Collect();
            Assert.Equal(2, n.power);
            Assert.Equal(score + 5000, g.score);
            // At 1 health, a hit breaks the guard rather than ending the game. Invincibility shows
            // that the hit landed, and the power drops to 1, giving a peak of 10.
            g.playerHealth.health = 1f;
            // A particle bullet starting 3 units behind the ship and moving forward into it.
            var hit = new ParticleSystem.EmitParams { position = g.playerTr.position + Vector3.back * 3f, velocity = Vector3.forward * 10f };
            ParticleBulletSystem.ParticleManager.manager.particle[5].Emit(hit, 1);
            Assert.True(TestGame.RunUntil(() => g.playerHealth.invincibility, 1f));
            Assert.Equal(1, n.power);
            Assert.Equal(10, Most());
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void PlasmaGunDamageGrowsWithLevelAndDoubleFireRaisesTheBoltCap()
        {
            gCon g = Arm(0, Player.PlasmaGun, Player.PlasmaGun);
            GameObject bolt = g.plasmaGun.prefab;
            EnemyHealth a = Target(0f, 8f);
            // A level-1 bolt damages the 30-health target without killing it. After level 2 is
            // re-read, one tap kills a fresh target.
            Tap("Fire2");
            Assert.True(TestGame.RunUntil(() => Live(bolt) == 0, 2f));
            Assert.False(a.death);
            Assert.True(a.health < 30);
            g.weaponSelector.level[Player.PlasmaGun] = 2;
            Reequip(g, Player.PlasmaGun);
            EnemyHealth b = Target(0f, 8f);
            Tap("Fire2");
            Assert.True(TestGame.RunUntil(() => b.death, 1f));

            int Most(bool both)
            {
                int most = 0;
                Input.SetButton("Fire1", both);
                Input.SetButton("Fire2", true);
                for (int i = 0; i < 90; i++) { Host.Frame(); most = Math.Max(most, Live(bolt)); }
                Input.SetButton("Fire1", false);
                Input.SetButton("Fire2", false);
                TestGame.RunUntil(() => Live(bolt) == 0, 6f);
                return most;
            }
            // At most 12 bolts are live with Fire2 alone, and 22 with both buttons held over 90
            // frames.
            Assert.Equal(12, Most(false));
            Assert.Equal(22, Most(true));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void PhaserFiresAGappedFanEachSecondOrARapidRing()
        {
            gCon g = Arm(0, Player.Barrier, Player.Barrier);
            GameObject b = g.phaser.prefab;
            Input.SetButton("Shot", true);
            Host.Frame();
            // One fan is 8 bullets: nine rows less the middle one.
            Assert.Equal(8, Live(b));
            // Nine rows over 31 degrees about the nose, the middle one left out; the next fan a second later.
            foreach (Transform t in g.bulletPool.GetPrefabPool(b).spawned) Assert.True(Vector3.Angle(t.forward, Vector3.forward) is > 1f and < 16f);
            // Still 8 bullets at 0.9 s and 16 by 1.05 s, one fan per second.
            Host.Run(0.9f);
            Assert.Equal(8, Live(b));
            Host.Run(0.15f);
            Assert.Equal(16, Live(b));
            Input.SetButton("Shot", false);
            TestGame.RunUntil(() => Live(b) == 0, 6f);

            // Rapid all-range: a ring of 50 less one, every half second.
            g.phaser.data.rapidShot = g.phaser.data.allRange = true;
            // Toggling the phaser makes it read the changed data.
            g.phaser.gameObject.SetActive(false);
            g.phaser.gameObject.SetActive(true);
            Input.SetButton("Shot", true);
            Host.Frame();
            Assert.Equal(49, Live(b));
            // A second ring arrives by 0.55 s, giving 2 × 49 = 98 bullets.
            Host.Run(0.55f);
            Assert.Equal(98, Live(b));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void AutoAimDoubleFireDoublesBulletSpeedAndLevelMultipliesDamage()
        {
            gCon g = Arm(0, Player.AutoAim, Player.AutoAim);
            GameObject bullet = g.autoAim.prefab;
            float Speed(bool both)
            {
                Input.SetButton("Fire1", both);
                Input.SetButton("Fire2", true);
                Host.Frame();
                Input.SetButton("Fire1", false);
                Input.SetButton("Fire2", false);
                float v = g.bulletPool.GetPrefabPool(bullet).spawned[0].GetComponent<Rigidbody>().velocity.magnitude;
                TestGame.RunUntil(() => Live(bullet) == 0, 6f);
                return v;
            }
            // Bullet speed is 40 with Fire2 alone and 80 with both buttons held.
            Assert.Equal(40f, Speed(false), 3);
            Assert.Equal(80f, Speed(true), 3);

            EnemyHealth a = Target(0f, 8f);
            Tap("Fire2");
            Assert.True(TestGame.RunUntil(() => Live(bullet) == 0, 2f));
            Assert.False(a.death);
            Assert.True(a.health < 30);
            // Level 2 turns the same single shot, which only damaged the first target, into a
            // kill.
            g.weaponSelector.level[Player.AutoAim] = 2;
            Reequip(g, Player.AutoAim);
            EnemyHealth b = Target(0f, 8f);
            Tap("Fire2");
            Assert.True(TestGame.RunUntil(() => b.death, 1f));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void UnownedPlasmaGunAndMissilesWithoutItemsPlayTheRefusalAndDoNotFire()
        {
            // Difficulty 1, with Missiles on Fire1 and PlasmaGun on Fire2.
            gCon g = Arm(1, Player.Missiles, Player.PlasmaGun);
            // A refusal is counted as a live uiSound2 instance. A missing pool counts as 0.
            int Refusals() { return g.soundPool.GetPrefabPool(g.uiSound2)?.spawned.Count ?? 0; }
            g.weaponSelector.canUse[Player.PlasmaGun] = false;
            Input.SetButton("Fire2", true);
            Host.Run(0.2f);
            Assert.True(Refusals() > 0);
            Assert.Equal(0, Live(g.plasmaGun.prefab));
            Input.SetButton("Fire2", false);
            // Waiting for the sounds to end lets the later refusal check start from zero.
            TestGame.RunUntil(() => Refusals() == 0, 2f);

            // Missiles not owned: their slot is not out. Owned at level 2: two items a launch, on press and on release;
            // short of items, refused.
            GameObject m = g.homingMissile.prefab;
            Tap("Fire1");
            Assert.Equal(0, Live(m));
            // GetWeapon makes the missiles owned, so their slot is out.
            g.weaponSelector.GetWeapon(Player.Missiles);
            g.weaponSelector.level[Player.Missiles] = 2;
            g.item = 5;
            // At level 2 each of press and release costs 2 items, and each launch adds one
            // missile: 5 − 2 × 2 = 1 item left and 2 missiles live.
            Tap("Fire1");
            Assert.Equal(2, Live(m));
            Assert.Equal(1u, g.item);
            // With only 1 item left, both launches are refused, and the missile and item counts
            // stay the same.
            Tap("Fire1");
            Assert.True(Refusals() > 0);
            Assert.Equal(2, Live(m));
            Assert.Equal(1u, g.item);
            Assert.Empty(Host.errors);
        }
    }
}
