/*
 * Spawns small enemies, asteroids, mines, explosions and hand-built test objects into a waveless
 * stage 1. It checks damage, death, scoring, pooling, firing and movement by advancing simulated
 * time. Quiet must run first in each test: it rebuilds the game, stores it in the static g that
 * Spawn and the other helpers read, and returns the scene's Stage1 for tests that call its spawn
 * methods directly. Particle checks read counts from ParticleManager's indexed systems, so a test
 * that compares counts across enemies clears the systems and despawns the enemy pool between
 * rounds.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using MyGame;
using ParticleBulletSystem;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    // Enemy health and death, the small enemies, spawned from their pools in stage 1 without its waves.
    public class EnemyTests
    {
        /// <summary>
        /// Shared by every test in the class and replaced by each Quiet call.
        /// </summary>
        static gCon g;
        static Prefabs P { get { return Prefabs.Get(); } }
        static Enemies E { get { return Prefabs.Get().enemies; } }

        // A new game on stage 1 with its waves off; the ship hard to kill, so that what the enemies fire lands.
        static Stage1 Quiet()
        {
            g = TestGame.Quiet();
            g.playerHealth.health = g.playerHealth.healthMax = 1e6f;
            // Looked up after the game is built; only the tests that call its spawn methods keep
            // the result.
            return Object.FindObjectOfType<Stage1>();
        }

        static Transform Spawn(GameObject prefab, float x, float z)
        {
            // Every object spawned here is placed at y 0, facing negative z.
            return g.enemyPool.Spawn(prefab, new Vector3(x, 0f, z), Quaternion.LookRotation(Vector3.back));
        }

        /// <summary>
        /// Live particle count of one of ParticleManager's indexed systems.
        /// </summary>
        static int Count(int system) { return ParticleManager.manager.particle[system].particleCount; }
        static int Spawned(SpawnPool pool, GameObject prefab) { return pool.GetPrefabPool(prefab).spawned.Count; }
        /// <summary>
        /// A gone object's transform can still be read afterwards, as several tests below do.
        /// </summary>
        static bool Gone(Transform t) { return !t.gameObject.activeSelf; }

        [Fact]
        public void AnEnemyShotDownExplodesScoresDropsItsItemsAndGoesBackToItsPool()
        {
            Quiet();
            Transform t = Spawn(E.turret, 0f, 8f);
            Assert.Contains(t, g.enemies);
            // Holding fire makes the ship shoot the turret placed 8 units ahead.
            Input.SetButton("Fire1", true);
            Assert.True(TestGame.RunUntil(() => Gone(t), 10f));
            // The turret kill is the only scoring event here, and the score comes out as a nonzero
            // multiple of 500.
            Assert.True(g.score >= 500 && g.score % 500 == 0);
            // After the kill, systems 7 and 26 together must hold at least five particles.
            Assert.True(Count(7) + Count(26) >= 5);
            Assert.DoesNotContain(t, g.enemies);
            Assert.Contains(t, g.enemyPool.GetPrefabPool(E.turret).despawned);
            // GetComponentsInChildren skips inactive objects, so this only requires that no
            // explosion is still playing.
            Assert.Empty(g.effectPool.GetComponentsInChildren<EnemyExplosion>());
            Assert.Equal(1, Spawned(g.soundPool, g.explosionSound1));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void DamageIsDividedByRankFlashesTheWireOnceAndAnImpactHurtsBothBodies()
        {
            Quiet();
            var e = Spawn(E.turret, 3f, 10f).GetComponent<EnemyHealth>();
            g.rank = 2f;
            // With rank 2, a hit of 30 removes 15, taking the turret from 100 to 85.
            e.Damage(30f);
            Assert.Equal(85.0, e.health, 3);
            Assert.True(e.wire.gameObject.activeSelf);
            Assert.Same(g.damageWireMat[8], e.wire.sharedMaterial);
            e.Damage(30f);
            // A second hit while the wire is shown leaves its material as it was, although health
            // is now 70.
            Assert.Same(g.damageWireMat[8], e.wire.sharedMaterial);
            Host.Run(0.2f);
            Assert.False(e.wire.gameObject.activeSelf);
            e.Damage(2f * g.rank);
            // The next hit removes 2, and at 68 health the wire comes back with material 6.
            Assert.Same(g.damageWireMat[6], e.wire.sharedMaterial);

            // An asteroid at 20 into the still enemy: each takes the impulse of the stop (10) and a tenth of the other's.
            var a = Spawn(P.asteroid, 3f, 13f).GetComponent<EnemyHealth>();
            a.GetComponent<Asteroid>().SetVelocity(Vector3.back * 20f, Vector3.zero);
            double before = e.health;
            Host.Run(0.3f);
            // Each side loses 10 plus 1, divided by rank: 11 / 2 = 5.5. The asteroid started at
            // 50.
            Assert.Equal(11.0 / g.rank, before - e.health, 1);
            Assert.Equal(11.0 / g.rank, 50.0 - a.health, 1);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void DeathRunsOnceAndLeavingThePlayAreaDespawnsWithoutScore()
        {
            Quiet();
            var e = Spawn(E.zakoD, 0f, 20f).GetComponent<EnemyHealth>();
            // Calling Death directly kills and scores without any damage.
            e.Death();
            long score = g.score;
            Assert.True(score > 0);
            e.Death();
            // Neither a second Death nor further damage scores again or adds a second particle to
            // system 1.
            e.Damage(1000f);
            Assert.Equal(score, g.score);
            Assert.Equal(1, Count(1));

            var a = Spawn(P.asteroid, 25f, 10f);
            a.GetComponent<Asteroid>().SetVelocity(Vector3.right * 20f, Vector3.zero);
            // An asteroid sent right at 20 from x 25 leaves the play area within 1 s.
            Assert.True(TestGame.RunUntil(() => Gone(a), 1f));
            // Leaving ends with health 0 but adds no score and no particle to system 1, unlike the
            // kill above.
            Assert.Equal(0.0, a.GetComponent<EnemyHealth>().health);
            Assert.Equal(score, g.score);
            Assert.Equal(1, Count(1));
        }

        [Fact]
        public void ExplosionsPlayOutAndGoBackToTheirPools()
        {
            Quiet();
            Transform big = g.effectPool.Spawn(P.bossExplosion, new Vector3(0f, 0f, 20f), Quaternion.identity);
            Host.Run(1f);
            // After 1 s the boss explosion is still out, system 1 is busy and system 18 is empty.
            // It has also sunk below y 0 and moved back from z 20.
            Assert.True(big.gameObject.activeSelf && Count(1) > 0 && Count(18) == 0);
            Assert.True(big.position.y < 0f && big.position.z < 20f);
            Assert.True(TestGame.RunUntil(() => Gone(big), 1.5f));
            // When it despawns, within another 1.5 s, it adds one particle to system 18 and plays
            // one explosionSound3.
            Assert.Equal(1, Count(18));
            Assert.Equal(1, Spawned(g.soundPool, g.explosionSound3));
            Assert.Contains(big, g.effectPool.GetPrefabPool(P.bossExplosion).despawned);

            // Pieces flung forward too are back once their duration ends.
            Transform[] pieces = Enumerable.Range(0, 8).Select(i => g.effectPool.Spawn(P.bosses.core, Vector3.zero, Quaternion.identity)).ToArray();
            // Eight core pieces launched at over 19 units per second all despawn within 2.2 s.
            Assert.True(pieces[0].GetComponent<Rigidbody>().velocity.magnitude > 19f);
            Assert.True(TestGame.RunUntil(() => pieces.All(Gone), 2.2f));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void DamageWireFollowsItsTargetInTheHealthColourAndColorChangerRecolours()
        {
            Quiet();
            // A wire prefab built in code: a DamageWire whose five wires are each a child with a
            // MeshRenderer.
            GameObject prefab = Build.Prefab("Wires");
            var dw = Build.Add<DamageWire>(prefab);
            dw.wire = new GameObject[5];
            for (int i = 0; i < 5; i++) dw.wire[i] = Build.Add<MeshRenderer>(Build.Go("Wire" + i, prefab.transform)).gameObject;
            Transform target = Spawn(E.zakoD, 2f, 15f), w = g.effectPool.Spawn(prefab);
            var wires = w.GetComponent<DamageWire>().wire;
            Assert.Same(g.damageWireMat[6], wires[3].GetComponent<Renderer>().sharedMaterial);
            ExecuteEvents.Execute<WireMessage>(w.gameObject, null, (x, y) => x.SetWire(target, 0.6f));
            Host.Frame();
            // SetWire with 0.6 shows only wire 2 of the five and moves the object onto the target.
            // The object despawns itself within 0.2 s.
            Assert.Equal(new[] { false, false, true, false, false }, wires.Select(o => o.activeSelf));
            Assert.Equal(target.position, w.position);
            Host.Run(0.2f);
            Assert.False(w.gameObject.activeSelf);

            GameObject shown = Build.Add<MeshRenderer>(Build.Go("Shown")).gameObject;
            // The renderer starts hidden, so the test can see ColorChanger switch it on; a value
            // of 0.35 picks material 3.
            shown.SetActive(false);
            var cc = Build.Add<ColorChanger>(Build.Go("Changer"));
            cc.rend = new Renderer[] { shown.GetComponent<Renderer>() };
            ExecuteEvents.Execute<FloatMessage>(cc.gameObject, null, (x, y) => x.ReceiveFloat(0.35f));
            Assert.True(shown.activeSelf);
            Assert.Same(g.damageWireMat[3], shown.GetComponent<Renderer>().sharedMaterial);
        }

        [Fact]
        public void DamageObjectsHurtWhatTheyTouchOncePerWaitAndWarpWhatLeavesThem()
        {
            Quiet();
            GameObject field = Build.Go("Field");
            // The field is kept inactive while its parts are added, so its DamageObject first runs
            // with wait already set to 5.
            field.SetActive(false);
            field.transform.position = new Vector3(10f, 0f, 10f);
            Build.Add<BoxCollider>(field).isTrigger = true;
            Build.Add<DamageObject>(field).wait = 5f;
            field.SetActive(true);
            var a = Spawn(P.asteroid, 10f, 12f).GetComponent<EnemyHealth>();
            a.GetComponent<Asteroid>().SetVelocity(Vector3.back * 10f, Vector3.zero);
            Host.Run(0.5f);
            // The asteroid crossing the field loses 10 / rank once, and one particle appears in
            // system 30.
            Assert.Equal(50.0 - 10.0 / g.rank, a.health, 3);
            Assert.Equal(1, Count(30));
            var b = Spawn(P.asteroid, 10f, 12f).GetComponent<EnemyHealth>();
            b.GetComponent<Asteroid>().SetVelocity(Vector3.back * 10f, Vector3.zero);
            Host.Run(0.5f);
            // The second asteroid passes within the 5 s wait and takes nothing.
            Assert.Equal(50.0, b.health);
        }

        [Fact]
        public void BreakableObjectsAndHoneycombsBreakForScore()
        {
            Quiet();
            GameObject rock = Build.Go("Rock");
            rock.transform.position = new Vector3(-8f, 0f, 10f);
            Build.Add<BoxCollider>(rock);
            var br = Build.Add<BreakableObject>(rock);
            br.health = 40f;
            var a = Spawn(P.asteroid, -8f, 13f);
            a.GetComponent<Asteroid>().SetVelocity(Vector3.back * 20f, Vector3.zero);
            // The asteroid's impulse of 20 and its tenth, 2, take the rock from 40 to 18.
            Host.Run(0.3f);
            Assert.Equal(18f, br.health, 3); // the impulse of the stop (20) and a tenth of it from the asteroid
            g.SendDamage(rock, 25f);
            // 25 exceeds the 18 left, so the rock is switched off and scores 1000.
            Assert.False(rock.activeSelf);
            Assert.Equal(1000, g.score);

            GameObject cell = Build.Go("Cell");
            Build.Add<MeshRenderer>(cell).sharedMaterial = g.wireMatOriginal;
            var h = Build.Add<Honeycomb>(cell);
            // Adding a Honeycomb switches its object off and registers it in g.honeycombs until
            // DoActive is called.
            Assert.False(cell.activeSelf);
            Assert.Contains(h, g.honeycombs);
            h.data = Build.Data(60, 200, 3);
            h.rend2 = Build.Add<MeshRenderer>(Build.Go("Flash", cell.transform));
            h.rend2.sharedMaterial = g.wireMatOriginal;
            h.sound = g.metalHitSound;
            // DoActive shows the cell at the 60 health its data gives, and 0.3 s later it has
            // grown to full scale.
            h.DoActive();
            Assert.True(cell.activeSelf);
            Assert.Equal(60f, h.health);
            Host.Run(0.3f);
            Assert.Equal(Vector3.one, cell.transform.localScale);
            g.SendDamage(cell, 15f);
            Assert.True(h.rend2.gameObject.activeSelf);
            // After 15 damage, 45 of 60 health remains, so the flash colour is red toward green at
            // 0.75. The expected colour goes through Color32 so its 8-bit rounding matches.
            Assert.Equal((Color)(Color32)Color.Lerp(Color.red, Color.green, 0.75f), h.rend2.material.GetColor("_WColor"));
            g.SendDamage(cell, 45f);
            Assert.False(cell.activeSelf);
            // Breaking the cell adds at least 200 to the rock's 1000.
            Assert.True(g.score >= 1200);
            Assert.True(Count(7) + Count(26) >= 6);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void SmallEnemiesFireTheirColoursBulletsIntoTheirSystems()
        {
            Quiet();
            var table = new (GameObject prefab, int system)[]
            {
                (E.zakoB[0], 2), (E.zakoB[1], 5), (E.zakoC[0], 2),
                (E.zakoC[1], 5), (E.zakoD, 2), (E.wasp[0], 2), (E.wasp[1], 5), (E.turret, 5),
            };
            foreach (var (prefab, system) in table)
            {
                // Each round starts from an empty enemy pool and empty particle systems, so the
                // counts below come from this prefab alone.
                g.enemyPool.DespawnAll();
                ParticleManager.manager.ClearAllParticle();
                Transform t = Spawn(prefab, 3f, 20f);
                Assert.True(TestGame.RunUntil(() => Count(system) > 0, 6f), prefab.name);
                // Every bullet across systems 2, 5 and 8 is in the expected system, so the enemy
                // fired no other colour.
                Assert.Equal(Count(2) + Count(5) + Count(8), Count(system));
                Host.Run(0.5f);
                Assert.True(t.position != new Vector3(3f, 0f, 20f) || prefab == E.turret, prefab.name);
            }
            // The turret is the table's last row and stays out after the loop. Its head is turned
            // to within 10 degrees of the ship on the flat plane, and its fire hurts the ship
            // within 4 s.
            Transform head = g.enemyPool.GetPrefabPool(E.turret).spawned[0].Find("Head");
            Vector3 toShip = g.playerTr.position - head.position;
            toShip.y = 0f;
            Assert.True(Vector3.Angle(head.forward, toShip) < 10f);
            float health = g.playerHealth.health;
            Assert.True(TestGame.RunUntil(() => g.playerHealth.health < health, 4f));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void Stage1SendsNGFsDownTheirPathsAndSpawnsWhatItNames()
        {
            Stage1 s = Quiet();
            // A wave keeps its count and its spawn point while another spawn moves the shared one.
            s.ZakoA(2, 3);
            s.ZakoB_Right(0, 1);
            var starts = new Dictionary<Transform, Vector3>();
            // The condition always returns false, so the full second runs while the first position
            // of each new NGF instance is recorded.
            TestGame.RunUntil(() => { foreach (Transform t in g.enemyPool.GetPrefabPool(E.ngf[2]).spawned) if (!starts.ContainsKey(t)) starts[t] = t.position; return false; }, 1f);
            var ngf = g.enemyPool.GetPrefabPool(E.ngf[2]).spawned;
            Assert.Equal(3, ngf.Count);
            Assert.Single(starts.Values.Distinct());
            // One frame after system 8 fills, ParticleManager's GreenSpark child shows the same
            // particle count.
            Assert.True(TestGame.RunUntil(() => Count(8) > 0, 5f));
            Host.Frame();
            Assert.Equal(Count(8), ParticleManager.manager.transform.Find("GreenSpark").GetComponent<ParticleSystem>().particleCount);

            g.enemyPool.DespawnAll();
            Transform n = Spawn(E.ngf[4], 0f, 36f);
            Vector3[] path = { new Vector3(6f, 0f, 5f), new Vector3(-6f, 0f, 10f), new Vector3(0f, 0f, -20f) };
            ExecuteEvents.Execute<PathMessage>(n.gameObject, null, (x, y) => x.SetPath(path));
            Assert.Equal(30f, n.GetComponent<Rigidbody>().velocity.magnitude, 3);
            float closest = 99f;
            // The condition can never become true, so the full 1.5 s runs while the NGF's closest
            // pass to the first point is recorded. That pass must come within 1.5 units.
            TestGame.RunUntil(() => (closest = Mathf.Min(closest, (n.position - path[0]).magnitude)) < 0f, 1.5f);
            Assert.True(closest < 1.5f);
            Assert.True(TestGame.RunUntil(() => n.position.z < g.zMin, 2f));

            g.enemyPool.DespawnAll();
            s.ZakoB(1, 3);
            s.ZakoB_Right(0, 1);
            s.ZakoC(0, 2);
            s.WeaponItem(2);
            s.HealthItem();
            var zb = g.enemyPool.GetPrefabPool(E.zakoB[1]).spawned;
            Assert.Equal(3, zb.Count);
            // ZakoB's three instances share one spawn point, and ZakoB_Right's single one sits at
            // x 30.
            Assert.Single(zb.Select(t => t.position).Distinct());
            Assert.Equal(30f, g.enemyPool.GetPrefabPool(E.zakoB[0]).spawned.Single().position.x);
            Assert.Equal(2, Spawned(g.enemyPool, E.zakoC[0]));
            Assert.Equal(36f, g.itemPool.GetPrefabPool(Pickups.Get().weapon[2]).spawned.Single().position.z);
            Assert.Equal(1, Spawned(g.itemPool, Pickups.Get().health));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void DroneAThrowsTheNearestAsteroidAtTheShipOrLeavesWhenThereIsNone()
        {
            Stage1 s = Quiet();
            Transform idle = Spawn(E.droneA, 5f, 20f);
            // With no asteroid to throw, the drone rises above y 5 and is gone within 4.5 s,
            // scoring nothing.
            Assert.True(TestGame.RunUntil(() => Gone(idle), 4.5f));
            Assert.True(idle.position.y > 5f);
            Assert.Equal(0, g.score);

            s.Asteroid();
            s.Asteroid();
            Transform d = Spawn(E.droneA, 0f, 20f);
            Transform thrown = null;
            Assert.True(TestGame.RunUntil(() => (thrown = g.enemyPool.GetPrefabPool(P.asteroid).spawned
                .FirstOrDefault(a => a.GetComponent<Rigidbody>().velocity.magnitude > 39f)) != null, 6f));
            Vector3 aim = (g.playerTr.position - thrown.position).normalized;
            // A dot product above 0.9 puts the throw within about 26 degrees of the line to the
            // ship.
            Assert.True(Vector3.Dot(thrown.GetComponent<Rigidbody>().velocity.normalized, aim) > 0.9f);
            Assert.Equal(1, Spawned(g.soundPool, g.metalShotSound));
            float health = g.playerHealth.health;
            Assert.True(TestGame.RunUntil(() => g.playerHealth.health < health, 2f));
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void MinesArmOnDamageTouchOrTimerFireARingAndDie()
        {
            Quiet();
            // Mine_Forward with red spawns the second mine prefab at g.zMax, and it then moves
            // toward negative z.
            g.sc.Mine_Forward(enemyColor.Red);
            Transform m = g.enemyPool.GetPrefabPool(P.mine[1]).spawned.Single();
            Assert.Equal(g.zMax, m.position.z);
            Host.Run(0.5f);
            Assert.True(m.position.z < g.zMax);
            g.SendDamage(m.gameObject, 1f);
            g.SendDamage(m.gameObject, 1f);
            // Two hits arm it only once, so a single alert sound plays.
            Assert.Equal(1, Spawned(g.soundPool, g.alertSound1));
            Host.Run(0.3f);
            Assert.Equal(0, Count(2));
            Host.Run(0.1f);
            // Its ring of 16 bullets goes into system 2 between 0.3 and 0.4 s after arming, and
            // the mine dies and scores.
            Assert.Equal(16, Count(2));
            Assert.True(Gone(m));
            Assert.True(g.score > 0);

            Transform near = Spawn(P.mine[0], 1.5f, g.playerTr.position.z);
            Host.Run(0.5f);
            // A mine level with the ship and 1.5 units to its side is set off by touch within 0.5
            // s.
            Assert.True(Gone(near));
            ParticleManager.manager.ClearAllParticle();
            Transform timed = Spawn(P.mine[2], -5f, 20f);
            timed.GetComponent<Mine>().SetTimer(0.5f);
            Host.Run(0.8f);
            // A 0.5 s timer plus the same 0.3 to 0.4 s fuse puts the blast between 0.8 and 0.9 s.
            Assert.False(Gone(timed));
            Host.Run(0.1f);
            Assert.True(Gone(timed));
            Assert.Equal(16, Count(2));

            long score = g.score;
            Transform behind = Spawn(P.mine[0], 5f, g.zMin - 2.5f);
            Host.Frame();
            // A mine spawned 2.5 behind g.zMin despawns after one frame without adding score.
            Assert.True(Gone(behind));
            Assert.Equal(score, g.score);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void AsteroidsDriftPastTheShipAndTheSmallSpawnerDropsZakoBs()
        {
            Stage1 s = Quiet();
            s.Asteroid();
            Transform a = g.enemyPool.GetPrefabPool(P.asteroid).spawned.Single();
            Assert.Equal(36f, a.position.z);
            // It enters at z 36 with a forward speed between 5 and 9, scaled by rank.
            Assert.InRange(a.GetComponent<Rigidbody>().velocity.z, -9f * g.rank, -5f * g.rank);
            Assert.True(TestGame.RunUntil(() => Gone(a), 10f));
            Assert.True(a.position.z < g.zMin);
            Assert.Equal(0, g.score);

            g.sc.SmallSpawner();
            Transform sp = g.enemyPool.GetPrefabPool(P.smallSpawner).spawned.Single();
            Assert.Equal(g.zMax, sp.position.z);
            // The spawner, placed at g.zMax, puts out two zakoB[0] within 3 s, and its own
            // particle system stays empty.
            Assert.True(TestGame.RunUntil(() => Spawned(g.enemyPool, E.zakoB[0]) == 2, 3f));
            Assert.Equal(0, sp.GetComponentInChildren<ParticleSystem>().particleCount);
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void EnemyLasersHitTheShipOrGrazeItAndLaserBitsHoldFireBehindOtherEnemies()
        {
            Quiet();
            Spawn(E.laserBit, 0f, 15f);
            float health = g.playerHealth.health;
            Assert.True(TestGame.RunUntil(() => g.playerHealth.health < health, 4f));
            Transform laser = g.bulletPool.GetPrefabPool(g.laser1).spawned[0];
            Host.Run(0.5f);
            // Half a second after the hit, no particles are left in the laser's system.
            Assert.Equal(0, laser.GetComponent<ParticleSystem>().particleCount);

            // A turret between the bit and the ship stops the bit from firing: 4 s pass without a
            // new laser.
            Spawn(E.turret, 0f, 10f);
            int lasers = Spawned(g.bulletPool, g.laser1);
            Host.Run(4f);
            Assert.Equal(lasers, Spawned(g.bulletPool, g.laser1));

            g.enemyPool.DespawnAll();
            ParticleManager.manager.ClearAllParticle();
            // evade is reset so that only this laser's graze can raise it.
            g.rc.evade = 0f;
            health = g.playerHealth.health;
            g.bulletPool.Spawn(g.laser1, g.playerTr.position + new Vector3(1f, 0f, 10f), Quaternion.LookRotation(Vector3.back));
            // A laser passing 1 unit to the side grazes: evade rises, a metal hit sound plays and
            // health is unchanged.
            Assert.True(TestGame.RunUntil(() => g.rc.evade > 0f, 1f));
            Assert.True(Spawned(g.soundPool, g.metalHitSound) > 0);
            Host.Run(0.5f);
            Assert.Equal(health, g.playerHealth.health);

            // Two particles at one speed in different directions: each is tested along its own.
            ParticleSystem ps = g.bulletPool.Spawn(g.laser1, g.playerTr.position + Vector3.right * 10f, Quaternion.LookRotation(Vector3.right)).GetComponent<ParticleSystem>();
            Host.Frame();
            ps.Emit(new ParticleSystem.EmitParams { position = g.playerTr.position + new Vector3(20f, 0f, 20f), velocity = Vector3.right * 30f }, 1);
            ps.Emit(new ParticleSystem.EmitParams { position = g.playerTr.position + Vector3.forward, velocity = Vector3.forward * 30f }, 1);
            Host.Frame();
            Assert.True(g.playerHealth.health < health);
            Assert.Empty(Host.errors);
        }
    }
}
