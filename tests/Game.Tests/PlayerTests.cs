/*
 * Drives a quiet game through simulated input and frames to check the player ship. Each test
 * builds a fresh game with Calm, sets axes or buttons on the test Input, and advances time with
 * Host.Run or Host.Frame. It then reads the ship, health, gauge, barrier and weapon selector held
 * by gCon.inst. Enemy bullets are real particles emitted into particle system 5, so they travel
 * and collide like live fire. Most tests end by checking that Host.errors stayed empty, so any
 * error logged during the run fails them.
 */
using Example;
using MyGame;
using ParticleBulletSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    // Movement, health and damage, barrier, gauge and graze, items and pickups, the weapon wheel.
    public class PlayerTests
    {
        /// <summary>
        /// Difficulty defaults to 1; difficulty 0 is the easy setting, where the tests expect
        /// damage to be halved.
        /// </summary>
        static gCon Calm(int dif = 1) { return TestGame.Quiet(dif); }

        /// <summary>
        /// Read on every use, so it gives the ship's position after the latest frames rather than a
        /// cached one.
        /// </summary>
        static Vector3 Ship => gCon.inst.playerTr.position;

        // One enemy bullet of system 5 from the ship's position plus offset, flying +z.
        static void Bullet(Vector3 offset)
        {
            // A velocity of 10 along +z means a bullet placed 3 units behind the ship reaches it
            // in about 0.3 s.
            var e = new ParticleSystem.EmitParams { position = Ship + offset, velocity = Vector3.forward * 10f };
            ParticleManager.manager.particle[5].Emit(e, 1);
        }

        /// <summary>
        /// Pickups go through the item pool, so they spawn the same way they do in play.
        /// </summary>
        static Transform Spawn(GameObject prefab, Vector3 pos) => gCon.inst.itemPool.Spawn(prefab, pos, Quaternion.identity);

        [Fact]
        public void TheStickMovesAndBanksTheShipWithinBoundsAndGConLeadsIt()
        {
            gCon g = Calm();
            float x0 = Ship.x;
            Input.SetAxis("Horizontal", 1f);
            Host.Run(0.3f);
            // At full stick the ship is expected to cover about 3 units in 0.3 s, a speed near 10;
            // the lower bound leaves room for ramp-up.
            Assert.InRange(Ship.x - x0, 2.5f, 3.2f);
            // Moving right banks the ship by 20 to 40 degrees of negative roll, which eulerAngles
            // reports as 320 to 340.
            Assert.InRange(g.playerTr.eulerAngles.z, 320f, 340f);
            Assert.Equal(1f / 6f, g.GetDeviationVector(10).x, 2);
            // A prediction 0.2 s ahead at a speed of 10 along x adds 2 units.
            Assert.Equal(Ship.x + 2f, g.PlayerMovementPrediction(0.2f).x, 1);
            // A target 4 units ahead at a bullet speed of 20 gives a flight time of 0.2 s, so this
            // overload returns the same +2 offset as the time-based call.
            Assert.Equal(Ship.x + 2f, g.PlayerMovementPrediction(Ship + Vector3.forward * 4f, 20f).x, 1);
            Input.SetAxis("Vertical", 1f);
            // Diagonal input for 1.5 s would carry the ship far past 6 units, so the checks below
            // show that both axes stop at a bound near 6.
            Host.Run(1.5f);
            Assert.InRange(Ship.x, 5.5f, 6.2f);
            Assert.InRange(Ship.z, 5.5f, 6.2f);
            // The prediction respects the same bound: one second ahead still reads exactly 6 on x.
            Assert.Equal(6f, g.PlayerMovementPrediction(1f).x, 3);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void SlowDividesTheSpeedTheWheelFreezesTheShipAndADamagedEngineEases()
        {
            gCon g = Calm();
            Rigidbody rb = g.playerMove.rb;
            Input.SetAxis("Horizontal", -1f);
            Input.SetButton("Slow", true);
            Host.Run(0.2f);
            // Holding Slow divides the speed by 3, so −10 becomes −10/3.
            Assert.Equal(-10f / 3f, rb.velocity.x, 2);
            g.playerHealth.health = 0f;
            g.playerHealth.mainEngine = false;
            Host.Frame();
            // One physics step moves the velocity from −10/3 toward −10 by five times the step
            // length of the 20/3 gap. With a 0.02 s step that gives −3.33 − 0.67 = −4.0.
            Assert.Equal(-10f / 3f - (10f - 10f / 3f) * Time.fixedDeltaTime * 5f, rb.velocity.x, 1);
            // Health goes back above zero so that only the weapon wheel affects the following
            // frames.
            g.playerHealth.health = 1f;
            Input.SetButton("WeaponSelect", true);
            // The first 0.1 s lets the wheel open before the reference x is taken.
            Host.Run(0.1f);
            float x = Ship.x;
            Host.Run(0.2f);
            // While the wheel is held, the body has no velocity and the ship does not drift.
            Assert.Equal(Vector3.zero, rb.velocity);
            Assert.Equal(x, Ship.x, 3);
        }

        [Fact]
        public void EnemyBulletsMessagesAndRammingTakeHealthHalvedOnEasy()
        {
            gCon g = Calm(1);
            PlayerHealth ph = g.playerHealth;
            Bullet(new Vector3(0f, 0f, -3f));
            Host.Run(0.5f);
            // On difficulty 1 the bullet costs 10 health and is removed from its particle system.
            Assert.Equal(90f, ph.health);
            Assert.Equal(0, ParticleManager.manager.particle[5].particleCount);
            // A DamageMessage sent straight to the ship object applies its amount without any
            // bullet.
            ExecuteEvents.Execute<DamageMessage>(g.playerGo, null, (d, _) => d.Damage(20f));
            Assert.Equal(70f, ph.health);
            var rock = new GameObject("Rock");
            // A plain rigidbody 2 units ahead, moving at 20 units per second, reaches the ship in
            // about 0.1 s. The ram is expected to cost between 0.5 and 10 health.
            Build.Body(rock, 0.5f).velocity = Vector3.back * 20f;
            rock.transform.position = Ship + Vector3.forward * 2f;
            Host.Run(0.3f);
            Assert.InRange(ph.health, 60f, 69.5f);
            Assert.Empty(Host.errors);

            // A fresh game on difficulty 0: the same bullet costs 5, half of the 10 above.
            ph = Calm(0).playerHealth;
            Bullet(new Vector3(0f, 0f, -3f));
            Host.Run(0.5f);
            Assert.Equal(95f, ph.health);
        }

        [Fact]
        public void AHitBelowZeroShieldsTheShipAndHitsAtZeroBreakAWeaponThenTheEngineThenEndTheGame()
        {
            gCon g = Calm();
            PlayerHealth ph = g.playerHealth;
            ph.health = 5f;
            // A 10-point hit on 5 health does not go negative. Health stops at 0, and the ship
            // gains a shield and invincibility instead.
            ph.Damage(10f);
            Host.Frame();
            Assert.Equal(0f, ph.health);
            Assert.True(ph.invincibility);
            Assert.True(ph.shieldTransform.gameObject.activeSelf);
            Assert.Equal(5, g.nowFire2);
            // lifeItem lists what a hit at zero health takes away; here it holds only weapon 5.
            ph.lifeItem.Clear();
            ph.lifeItem.Add(5);
            // The ship is still invincible, so this hit must not break the weapon.
            ph.Damage(10f);
            Assert.True(g.weaponSelector.canUse[5]);
            // Invincibility and the shield are expected to last about 2 s.
            Host.Run(2.1f);
            Assert.False(ph.invincibility);
            Assert.False(ph.shieldTransform.gameObject.activeSelf);

            // At zero health without invincibility, the hit breaks the first listed weapon, shows
            // the caution text and empties the list.
            ph.Damage(10f);
            Assert.False(g.weaponSelector.canUse[5]);
            Assert.False(g.weapons[5].activeSelf);
            Assert.Equal("Barrier Broken!!", g.cautionUI.text);
            Assert.Empty(ph.lifeItem);
            // Breaking a weapon grants no new invincibility.
            Host.Frame();
            Assert.False(ph.invincibility);

            // Entry 0 in lifeItem stands for the main engine.
            ph.lifeItem.Add(0);
            ph.Damage(10f);
            Assert.False(ph.mainEngine);
            Assert.Equal("Main Engine Damage", g.cautionUI.text);
            // Waits out any invincibility after the engine loss. With lifeItem now empty, the next
            // hit ends the game and hides the ship.
            Host.Run(2.1f);
            Assert.False(g.gameover);
            ph.Damage(10f);
            Assert.True(g.gameover);
            Assert.False(g.playerGo.activeSelf);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void HealCapsAtTheMaximumOverloadAtTwiceItAndBelow30TheShipRecoversAfter10Seconds()
        {
            PlayerHealth ph = Calm().playerHealth;
            ph.health = 80f;
            // A plain heal is capped at the maximum, so 80 + 50 stops at 100.
            ph.Heal(50f, false);
            Assert.Equal(100f, ph.health);
            // An overload heal raises the cap to twice the maximum, so 100 + 150 stops at 200.
            ph.Heal(150f, true);
            Assert.Equal(200f, ph.health);
            ph.health = 30f;
            // 30 − 10 = 20 drops below 30, which starts the recovery countdown.
            ph.Damage(10f);
            // After 9 s nothing has been restored and the effect is off. By 11 s health has begun
            // to rise and the effect shows.
            Host.Run(9f);
            Assert.Equal(20f, ph.health);
            Assert.False(ph.recoveryParticle.activeSelf);
            Host.Run(2f);
            Assert.InRange(ph.health, 20.5f, 22f);
            Assert.True(ph.recoveryParticle.activeSelf);
        }

        [Fact]
        public void TheBarrierBubbleStopsBulletsOnTheGaugeAndBulletsPassingByFillIt()
        {
            gCon g = Calm();
            EvadeGauge rc = g.rc;
            rc.Graze(50f);
            Input.SetButton("Fire2", true);
            Host.Run(0.5f);
            Transform bubble = g.barrier.barrierTr;
            Assert.True(bubble.gameObject.activeSelf);
            Assert.Equal(1.5f, bubble.localScale.x, 3);
            // While the bubble is up the gauge drains about 0.5 in 0.5 s, one unit per second at
            // level 1.
            Assert.InRange(rc.evade, 49.4f, 49.6f);
            Bullet(new Vector3(1.2f, 0f, -4f)); // past the ship, into the bubble
            // The absorbed bullet leaves health at 100 and costs roughly 10 of gauge on top of the
            // steady drain.
            Host.Run(0.4f);
            Assert.Equal(100f, g.playerHealth.health);
            Assert.Equal(0, ParticleManager.manager.particle[5].particleCount);
            Assert.InRange(rc.evade, 39f, 39.6f);
            // Grazing while the barrier is up adds nothing to the gauge.
            g.Graze(5f);
            Assert.InRange(rc.evade, 39f, 39.6f);

            Input.SetButton("Fire2", false);
            Host.Run(0.5f);
            Assert.False(bubble.gameObject.activeSelf);
            float before = rc.evade;
            // With the bubble off, a bullet 1 unit to the side misses the ship, and the near miss
            // fills the gauge by more than 3.
            Bullet(new Vector3(1f, 0f, -3f));
            Host.Run(0.6f);
            Assert.True(rc.evade > before + 3f);
            Assert.Equal(100f, g.playerHealth.health);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void TheGaugeRefusesMoreThanItHoldsGaugeUpDoublesItAndAnEmptyBarrierLetsHitsThrough()
        {
            gCon g = Calm();
            EvadeGauge rc = g.rc;
            // Graze is clamped, so 500 only fills the gauge to its limit of 100.
            rc.Graze(500f);
            Assert.Equal(100f, rc.evade);
            // UseGauge is all or nothing: 100.5 is refused and leaves 100, while exactly 100 is
            // accepted and empties the gauge.
            Assert.False(rc.UseGauge(100.5f));
            Assert.True(rc.UseGauge(100f));
            Assert.Equal(0f, rc.evade);
            // GaugeUp doubles the limit to 200 and sets the rate label.
            rc.GaugeUp();
            rc.Graze(500f);
            Assert.Equal(200f, rc.evade);
            Assert.Equal("2x", rc.rateText.text);

            // A gauge of 0.2 is enough to raise the barrier but not to absorb a 10-point hit.
            rc.evade = 0.2f;
            Input.SetButton("Fire2", true);
            Host.Run(0.1f);
            Assert.True(g.barrier.isBarrier);
            // The hit empties the gauge, and the full 10 still reaches health.
            g.playerHealth.Damage(10f);
            Assert.Equal(0f, rc.evade);
            Assert.Equal(90f, g.playerHealth.health);
            // The barrier drops on the frame after the gauge runs out.
            Host.Frame();
            Assert.False(g.barrier.isBarrier);
            // The gauge comes back while Fire2 is still held: the bubble shows again.
            Host.Run(0.5f);
            Assert.False(g.barrier.barrierTr.gameObject.activeSelf);
            // Only after the gauge has something again does the next frame bring back both the
            // flag and the bubble.
            g.Graze(50f);
            Host.Frame();
            Assert.True(g.barrier.isBarrier && g.barrier.barrierTr.gameObject.activeSelf);
        }

        [Fact]
        public void ItemsDroppedAheadDriftToTheShipAndAreCounted()
        {
            gCon g = Calm();
            uint items = g.item;
            long score = g.score;
            // Five items dropped 8 ahead and 2 above drift to the ship within 5 s, each adding to
            // the item count and raising the score.
            g.SpawnItem(5, Ship + new Vector3(0f, 2f, 8f));
            Assert.True(TestGame.RunUntil(() => g.item == items + 5, 5f));
            Assert.True(g.score > score);
            // Collected items leave no particles behind in systems 7 or 26.
            Assert.Equal(0, ParticleManager.manager.particle[7].particleCount + ParticleManager.manager.particle[26].particleCount);

            g.SpawnItem(3, new Vector3(5f, 0f, 5f));
            // With invincibility set, the three items 5 units off to the side are expected to
            // arrive within 2 s.
            g.playerHealth.SetInvincibility(3f, false);
            Assert.True(TestGame.RunUntil(() => g.item == items + 8, 2f));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void PickupsGiveItemsHealthAndWeaponsHurtEnemiesAndBreakIntoHomingItems()
        {
            gCon g = Calm();
            Pickups p = Pickups.Get();
            uint items = g.item;
            // All four pickups overlap the ship, so a single 0.1 s run collects them together.
            Transform crescent = Spawn(p.crescent, Ship);
            Spawn(p.health, Ship);
            Spawn(p.weapon[Player.Missiles], Ship);
            Transform powerUp = Spawn(p.powerUp, Ship);
            Host.Run(0.1f);
            // Together the pickups add 100 items, and the crescent and power-up are despawned on
            // contact.
            Assert.Equal(items + 100, g.item);
            Assert.False(crescent.gameObject.activeSelf || powerUp.gameObject.activeSelf);
            // The health pickup adds 25 and may go above the normal maximum of 100.
            Assert.Equal(125f, g.playerHealth.health);
            Assert.True(g.weaponSelector.canUse[Player.Missiles]);
            Assert.Equal(1, g.weaponSelector.level[Player.Missiles]);
            Assert.Equal("Got Homing Missile!!", g.cautionUI.text);

            Vector3 at = new Vector3(-4f, 0f, 10f);
            // An enemy and a health pickup share one spot. Contact destroys the enemy while the
            // pickup stays.
            Transform enemy = g.enemyPool.Spawn(Prefabs.Get().zakoA[0], at, Quaternion.identity);
            Transform health = Spawn(p.health, at);
            Host.Run(0.1f);
            Assert.False(enemy.gameObject.activeSelf);
            Assert.True(health.gameObject.activeSelf);

            crescent = Spawn(p.crescent, Ship + Vector3.forward * 20f);
            // A crescent 20 ahead, shot for 250, breaks into three homing item particles, which
            // then reach the ship for 3 more items.
            ExecuteEvents.Execute<DamageMessage>(crescent.gameObject, null, (d, _) => d.Damage(250f));
            Assert.Equal(3, ParticleManager.manager.particle[26].particleCount);
            Assert.True(TestGame.RunUntil(() => g.item >= items + 103, 3f));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void UseItemSpendsOrRefusesWithARedFlash()
        {
            gCon g = Calm();
            g.item = 10;
            // Spending more than is held fails, leaves the count unchanged and tints the item text
            // red.
            Assert.False(g.UseItem(11));
            Assert.Equal(10u, g.item);
            Assert.Equal((Color)g.red32, g.itemText.color);
            // The combined spend needs both resources. With an empty gauge it fails and takes no
            // item either.
            Assert.False(g.UseItemAndGauge(5, 1f));
            Assert.Equal(10u, g.item);
            g.rc.Graze(1f);
            // After 1 gauge point it succeeds, taking 5 items and the point; the last 5 items then
            // go through UseItem.
            Assert.True(g.UseItemAndGauge(5, 1f));
            Assert.True(g.UseItem(5));
            Assert.Equal(0u, g.item);
            Assert.Equal(0f, g.rc.evade);
        }

        [Fact]
        public void HoldingWeaponSelectSlowsTimeAndTheStickPicksTheSectorFireAssigns()
        {
            gCon g = Calm();
            // Grants the missiles so that their sector on the wheel can be picked.
            g.weaponSelector.GetWeapon(Player.Missiles);
            Input.SetButton("WeaponSelect", true);
            Host.Run(0.5f);
            Assert.True(g.weaponSelector.weaponsParent.gameObject.activeSelf);
            // Holding the selector slows time to about 0.2.
            Assert.InRange(Time.timeScale, 0.2f, 0.21f);
            // A stick at (0.7, −0.7) points down and to the right, the missiles' sector; its icon
            // grows to 1.4 on the next frame.
            Input.SetAxis("Horizontal", 0.7f);
            Input.SetAxis("Vertical", -0.7f);
            Host.Frame();
            Assert.Equal(1.4f, g.weaponSelector.weaponIcon[Player.Missiles].localScale.x, 3);
            // Fire1 with the wheel open assigns the highlighted weapon to slot one, turning the
            // plasma gun off and the missiles on.
            Input.SetButton("Fire1", true);
            Host.Frame();
            Assert.Equal(Player.Missiles, g.nowFire1);
            Assert.True(g.weapons[Player.Missiles].activeSelf);
            Assert.False(g.weapons[Player.PlasmaGun].activeSelf);
            // Releasing the selector closes the wheel and brings time back to 1.
            Input.SetButton("WeaponSelect", false);
            Host.Frame();
            Assert.False(g.weaponSelector.weaponsParent.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void UnownedSectorsAreRefusedGetWeaponRaisesTheLevelWeaponBreakTakesItAndWeaponsReadTheirLevel()
        {
            gCon g = Calm();
            WeaponSelector ws = g.weaponSelector;
            Input.SetButton("WeaponSelect", true);
            // The stick is held right on the wheel, and Fire2 afterwards still leaves Barrier in
            // slot two.
            Input.SetAxis("Horizontal", 1f);
            Host.Run(0.2f);
            Input.SetButton("Fire2", true);
            Host.Frame();
            Assert.Equal(Player.Barrier, g.nowFire2);
            Input.SetButton("Fire2", false);
            Input.SetButton("WeaponSelect", false);
            Host.Frame();

            uint price = g.powerupMenu.itemPrice[Player.Barrier];
            // Getting an owned weapon again raises its level from 1 to 2 and doubles its price.
            ws.GetWeapon(Player.Barrier);
            Assert.Equal(2, ws.level[Player.Barrier]);
            Assert.Equal(price * 2, g.powerupMenu.itemPrice[Player.Barrier]);
            // WeaponBreak hides the weapon and shows its none icon.
            ws.WeaponBreak(Player.Barrier);
            Assert.False(g.weapons[Player.Barrier].activeSelf);
            Assert.True(ws.noneIcon[Player.Barrier].gameObject.activeSelf);
            // Getting a broken weapon back restores it at its existing level of 2 without adding
            // one.
            ws.GetWeapon(Player.Barrier);
            Assert.Equal(2, ws.level[Player.Barrier]);
            Assert.Equal(2, g.barrier.level);

            g.rc.Graze(50f);
            Input.SetButton("Fire2", true);
            // At level 2 the bubble drains about 1 in 0.5 s, twice the level-1 rate, and a
            // 10-point hit costs 5 of gauge.
            Host.Run(0.5f);
            Assert.InRange(g.rc.evade, 48.9f, 49.1f);
            g.playerHealth.Damage(10f);
            Assert.InRange(g.rc.evade, 43.9f, 44.1f);
            Assert.Empty(Host.errors);
        }
    }
}
