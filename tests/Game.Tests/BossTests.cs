/*
 * Drives each boss through a running game. Each test builds a quiet stage and brings a boss out of
 * the enemy pool, either through the stage's own spawner or through Spawn. It then advances
 * simulated time with Host.Run, Host.Frame or TestGame.RunUntil and checks where the boss is, what
 * it fires, the pools' spawned counts, the score and Host.errors. Spawn rewrites the step lists on
 * the prefab pool's first despawned instance before spawning. So it needs at least one instance
 * waiting, and the edit reaches the spawned boss only if the pool hands out that same instance.
 */
using System.Linq;
using Example;
using MyGame;
using ParticleBulletSystem;
using PathologicalGames;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The bosses, spawned from the "Enemy" pool as the stage spawns them (stage n meets the nth of BossA, B, C,
    // D and Evolve1, over again from stage 6); BossA, B, C and D play the steps the stage's sequence holds for them
    // (example/Bosses.cs) from their spawn.
    public class BossTests
    {
        // A new game on stage 1 without its waves or boss spawner.
        internal static gCon Stage()
        {
            gCon g = TestGame.Quiet(0, 1);
            // The ship's health is raised so it survives long runs under boss fire; ParticleTests
            // reuses this setup through the internal access.
            g.playerHealth.health = g.playerHealth.healthMax = 1e6f;
            return g;
        }

        // The pooled boss, given other steps first, then spawned where the stage spawns bosses.
        static Transform Spawn(gCon g, GameObject prefab, string[] intro = null, string[] loop = null, string timeOut = null)
        {
            // Edits the first instance waiting in the prefab's pool; with none waiting the index
            // throws.
            var s = g.enemyPool.GetPrefabPool(prefab).despawned[0].GetComponent<BossSequence>();
            // The four fields are replaced only when an intro is passed, with loops set to 1.
            // Empty intro and loop arrays with a time-out, for example, leave the boss with
            // nothing but its time-out.
            if (intro != null) { s.intro = intro; s.loop = loop; s.loops = 1; s.timeOut = timeOut; }
            // Every boss spawned here starts at z 30 facing toward negative z.
            return g.enemyPool.Spawn(prefab, new Vector3(0f, 0f, 30f), Quaternion.LookRotation(Vector3.back));
        }

        static int Spawned(SpawnPool pool, GameObject prefab) { return pool.GetPrefabPool(prefab).spawned.Count; }

        [Fact]
        public void Evolve1MetOnStage5FightsWithItsBitsThenAloneAndTheShipsPlasmaGunShootsItDownInThePlayArea()
        {
            gCon g = TestGame.Quiet(0, 5, w => w.nextObject[0].SetActive(true)); // the stage's own boss spawner
            g.playerHealth.health = g.playerHealth.healthMax = 1e6f;
            long score = g.score;
            Input.SetButton("Fire1", true); // the plasma gun: its bolts hit the boss, they don't push it
            Prefabs p = Prefabs.Get();
            GameObject boss = g.sc.bossSpawned.Single();
            Assert.Equal("Evolve1", boss.name.Substring(0, 7));
            var bits = g.enemyPool.GetPrefabPool(p.enemies.laserBit).spawned;
            // The boss arrives with four laser bits already out of the enemy pool.
            Assert.Equal(4, bits.Count);
            Host.Run(3f);
            Assert.True(Spawned(g.bulletPool, g.laser1) > 0);
            var points = boss.GetComponent<Evolve1>().bitPoint;
            // Each bit still active sits within half a unit of one of the boss's bit points, so
            // the bits travel with it.
            Assert.All(bits.Where(b => b.gameObject.activeSelf), b => Assert.Contains(points, t => (t.position - b.position).magnitude < 0.5f));
            Assert.True(boss.transform.position.z < 28f);

            // The ship steered under the boss until it is shot down, in the play area.
            Bounds area = GameObject.Find("PlayArea").GetComponent<Collider>().bounds;
            // Steers the ship toward the boss's x on each call: a gap of 3 to the right gives full
            // right input, and a gap of 0.4 gives 0.4. It fails the test if an active boss leaves
            // the play area, and returns true once the boss is down.
            bool Down()
            {
                Input.SetAxis("Horizontal", Mathf.Clamp(boss.transform.position.x - g.playerTr.position.x, -1f, 1f));
                Assert.True(!boss.activeSelf || area.Contains(boss.transform.position));
                return !boss.activeSelf;
            }
            // First phase: within 10 s either the boss falls or every bit is gone. The next
            // assertion requires that the bits went first.
            Assert.True(TestGame.RunUntil(() => Down() || bits.All(b => !b.gameObject.activeSelf), 10f));
            Assert.True(boss.activeSelf);
            // Second phase: the boss, now alone, must fall within another 20 s.
            Assert.True(TestGame.RunUntil(Down, 20f));
            Assert.True(boss.GetComponent<EnemyHealth>().death);
            Assert.True(g.score > score);
            Bosses e = p.bosses;
            // The death leaves one core, one booster, two arm pieces, two sci pieces and one boss
            // explosion out of the effect pool.
            Assert.Equal(new[] { 1, 1, 2, 2, 1 }, new[] { e.core, e.booster, e.armPiece, e.sciPiece, p.bossExplosion }.Select(x => Spawned(g.effectPool, x)));
            Input.SetButton("Fire1", false);
            // With fire released, the powerup menu must still open within 20 s of the kill.
            Assert.True(TestGame.RunUntil(() => g.powerupMenu.gameObject.activeSelf, 20f));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void Evolve1sArmHurtsTheShipOncePerTouchAndStrikesOnlyInsideItsAttackWindow()
        {
            gCon g = Stage();
            Transform boss = Spawn(g, Prefabs.Get().bosses.evolve1);
            // Moved to z 4 so that its arm can be laid on the ship.
            boss.position = new Vector3(0f, 0f, 4f);
            var arm = boss.GetComponentInChildren<Evolve1_Arm>();
            PlayerHealth ph = g.playerHealth;
            ph.health = 1000f;
            // Holds the ship on the arm every frame for the given time, then moves it 5 units back
            // and lets 0.1 s pass so the contact ends. It returns the health lost times the ship's
            // defense, the figure compared with the arm's power below.
            float Touch(float seconds)
            {
                float before = ph.health;
                for (float t = 0f; t < seconds; t += Time.deltaTime)
                {
                    g.playerTr.position = arm.transform.position;
                    Host.Frame();
                }
                g.playerTr.position = arm.transform.position + Vector3.back * 5f;
                Host.Run(0.1f);
                return (before - ph.health) * ph.defense;
            }
            // Outside an attack, a touch costs one fixed step of the arm's power however long it
            // lasts, so each 0.3 s touch should cost exactly this.
            float stay = arm.power * Time.fixedDeltaTime;
            Assert.Equal(stay, Touch(0.3f), 3);
            arm.Attack(1f);
            // Inside a one-second attack, the touch adds one full power strike on top.
            Assert.Equal(arm.power + stay, Touch(0.3f), 3);
            // This touch starts about 0.4 s into the same window, yet it takes no second strike.
            Assert.Equal(stay, Touch(0.3f), 3);
            arm.Attack(0.2f);
            // The 0.3 s wait outlasts the 0.2 s attack, so the next touch falls outside it and
            // costs only the stay damage.
            Host.Run(0.3f);
            Assert.Equal(stay, Touch(0.1f), 3);
        }

        [Fact]
        public void BossAsStepsMoveItAndFireBarragesHeldInTheBulletHellCountAndItsTimeOutLeaves()
        {
            gCon g = Stage();
            GameObject prefab = Prefabs.Get().bosses.bossA;
            Transform a = Spawn(g, prefab);
            Host.Run(3f);
            // After 3 s the default steps have parked it at z 12, turned to face negative z.
            Assert.Equal(new Vector3(0f, 0f, 12f), a.position);
            Assert.Equal(180f, a.eulerAngles.y, 1);
            // Its barrage is counted once, and system 5, which the test reads as red, holds over a
            // thousand bullets.
            Assert.Equal(1, g.bulletHellCount);
            int red = ParticleManager.manager.particle[5].particleCount;
            Assert.True(red > 1000);
            // Despawning takes its count off at once, and system 5 does not grow afterwards.
            a.GetComponent<EnemyHealth>().DoDespawn();
            Assert.Equal(0, g.bulletHellCount);
            Host.Run(0.5f);
            Assert.True(ParticleManager.manager.particle[5].particleCount <= red);

            // Only the time-out is left. The boss stays out, moving beyond z 30, until some point
            // between 4.9 and 5.1 s. Then it despawns and leaves g.enemies empty.
            a = Spawn(g, prefab, new string[0], new string[0], "TimeOut");
            Host.Run(4.9f);
            Assert.True(a.gameObject.activeSelf);
            Assert.True(a.position.z > 30f);
            Host.Run(0.2f);
            Assert.False(a.gameObject.activeSelf);
            Assert.Empty(g.enemies);
            Assert.Equal(0, g.bulletHellCount);

            // Two counted barrages overlap; the boss leaves after the first ends and while the second runs.
            a = Spawn(g, prefab, new[] { "Shot1_Red", "1", "Shot1_Blue" }, new string[0]);
            Host.Run(5.5f);
            // At 5.5 s one of the two barrages is still counted: the ended one was taken off and
            // the running one kept.
            Assert.Equal(1, g.bulletHellCount);
            a.GetComponent<EnemyHealth>().DoDespawn();
            // Despawning during the second barrage takes its count off too, back to zero.
            Assert.Equal(0, g.bulletHellCount);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void BossBRamsDownOnTheShipsSideAndItsTimeOutDriftsBehindAndDespawns()
        {
            gCon g = Stage();
            g.playerTr.position = new Vector3(4f, 0f, -2f);
            Transform b = Spawn(g, Prefabs.Get().bosses.bossB, new[] { "Start_Red" }, new[] { "Ramming1_Blue" }, "TimeOut");
            Host.Run(2f);
            // Start_Red brings it to z 10 within 2 s. About 2.55 s later the ram has taken it to z
            // -6 on the ship's side, past x 3, and 3 s after that it is back at z 10.
            Assert.Equal(10f, b.position.z, 2);
            Host.Run(2.55f);
            Assert.Equal(-6f, b.position.z, 1);
            Assert.True(b.position.x > 3f);
            Host.Run(3f);
            Assert.Equal(10f, b.position.z, 1);
            // The time-out then carries it back to z -20, where it despawns within 11 s.
            Assert.True(TestGame.RunUntil(() => !b.gameObject.activeSelf, 11f));
            Assert.Equal(-20f, b.position.z, 1);
            Assert.Empty(g.enemies);
        }

        [Fact]
        public void BossCFliesInShootingGreenThenSweepsFromSideToSide()
        {
            gCon g = Stage();
            Transform c = Spawn(g, Prefabs.Get().bossC);
            // By 5.1 s it has flown in to (30, 0, 20) while filling system 8. Each further 3.5 s
            // moves it to the opposite side, first x -30, then x 30.
            Host.Run(5.1f);
            Assert.Equal(new Vector3(30f, 0f, 20f), c.position);
            Assert.True(ParticleManager.manager.particle[8].particleCount > 0);
            Host.Run(3.5f);
            Assert.Equal(-30f, c.position.x, 1);
            Host.Run(3.5f);
            Assert.Equal(30f, c.position.x, 1);
        }

        [Fact]
        public void BossDComesFromBehindAndDropsMinesDriftingFlat()
        {
            gCon g = Stage();
            Transform d = Spawn(g, Prefabs.Get().bosses.bossD);
            Host.Run(3.05f);
            Assert.Equal(new Vector3(0f, 0f, 5f), d.position);
            Host.Run(1f);
            var mines = g.enemyPool.GetPrefabPool(g.mine[0]).spawned;
            // A second after it reaches (0, 0, 5), between 8 and 11 mines of the first mine prefab
            // are out, each moving at speed 3 with no vertical component.
            Assert.InRange(mines.Count, 8, 11);
            Assert.All(mines, m => Assert.Equal(3f, m.GetComponent<Rigidbody>().velocity.magnitude, 3));
            Assert.All(mines, m => Assert.Equal(0f, m.GetComponent<Rigidbody>().velocity.y));
        }
    }
}
