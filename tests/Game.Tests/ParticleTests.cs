/*
 * Calls ParticleManager's pattern emitters, gCon's thinning and fire gating, missile damage and
 * the particle helper components on a waveless stage. It then reads the systems' live particles
 * back to check positions, directions, speeds, sizes and counts. BossTests.Stage builds the game
 * in each test, and pm reaches the scene's manager. Emitting at y 500 keeps bullets away from
 * everything, and Host.Frame or Host.Run lets the components act before counts are read.
 */
using System.Linq;
using Example;
using MyGame;
using ParticleBulletSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The particle bullets in the scene's indexed systems (ParticleManager), gCon's thinning and fire stop,
    // ReceiveParticleDamage and the particle helpers, on a stage without waves.
    public class ParticleTests
    {
        static ParticleManager pm { get { return ParticleManager.manager; } }

        static ParticleSystem.Particle[] Live(ParticleSystem ps)
        {
            // The array is sized to the current count so that every live particle is copied out.
            var a = new ParticleSystem.Particle[ps.particleCount];
            ps.GetParticles(a);
            return a;
        }

        static Transform At(Vector3 pos, float yaw = 0f)
        {
            Transform t = new GameObject("At").transform;
            t.position = pos;
            t.rotation = Quaternion.Euler(0f, yaw, 0f);
            return t;
        }

        // A system for pasting, as the scene sets one: its particles stand still.
        static GameObject Still(string name)
        {
            var g = new GameObject(name);
            ParticleSystem ps = g.AddComponent<ParticleSystem>();
            ParticleSystem.MainModule main = ps.main;
            // Zero start speed and no emission leave only the particles a paster places, and they
            // stay where it puts them.
            main.startSpeed = 0f;
            ParticleSystem.EmissionModule em = ps.emission;
            em.enabled = false;
            return g;
        }

        // Each bullet as (degrees from the gun's forward about its up, speed).
        static string Fan(ParticleSystem ps, Transform gun)
        {
            // Angles round to whole degrees and speeds to whole units, giving entries such as
            // 45/10, in the system's own particle order.
            return string.Join(" ", Live(ps).Select(p => $"{Mathf.RoundToInt(Vector3.SignedAngle(gun.forward, p.velocity, gun.up))}/{p.velocity.magnitude:0}"));
        }

        [Fact]
        public void ShotPatternsPutTheirBulletsWithTheirDirectionsAndSpeedsIntoTheIndexedSystem()
        {
            BossTests.Stage();
            pm.ClearAllParticle();
            Transform gun = At(new Vector3(1f, 0f, 30f), 150f);
            pm.Emit_MultiWay(5, gun, 10f, 0.5f, 0.3f, 1f, 90f, 4f, 3, 2);
            // Three directions, 45 degrees apart across 90 degrees, each with one bullet at 10 and
            // one at 15, all starting at the gun.
            Assert.Equal("-45/10 -45/15 0/10 0/15 45/10 45/15", Fan(pm.particle[5], gun));
            Assert.All(Live(pm.particle[5]), p => Assert.Equal(gun.position, p.position));
            // The first two bullets have sizes 0.3 and 0.6, and every bullet has 4 s to live.
            Assert.Equal(new[] { 0.3f, 0.6f }, Live(pm.particle[5]).Take(2).Select(p => p.startSize));
            Assert.All(Live(pm.particle[5]), p => Assert.Equal(4f, p.remainingLifetime));
            pm.Emit_CycleShot(2, gun, 20f, 0f, 1f, 0f, 3f, 3, 1);
            // Three bullets at 20 are spread evenly round the circle, 120 degrees apart.
            Assert.Equal("0/20 120/20 -120/20", Fan(pm.particle[2], gun));
            pm.Emit_SquareShot(16, gun, 20f, 1f, 2, 3);
            Assert.Equal("0/20 0/20 0/20 0/20 0/20 0/20", Fan(pm.particle[16], gun));
            Vector3[] at = Live(pm.particle[16]).Select(p => gun.InverseTransformPoint(p.position)).ToArray();
            // In the gun's frame the six bullets form two rows of three: x -1, 0, 1 at z 0 and
            // again at z 1. The list holds all the x values, then all the z values.
            Assert.Equal(new[] { -1, 0, 1, -1, 0, 1, 0, 0, 0, 1, 1, 1 }, at.Select(v => Mathf.RoundToInt(v.x)).Concat(at.Select(v => Mathf.RoundToInt(v.z))));

            // A green shotgun: the spread centred on the ship at the system's own speed.
            gCon g = gCon.inst;
            g.ShotGun_Green(gun, 5, 60f, true);
            Transform aim = At(gun.position);
            // A marker at the gun turned toward the ship is the reference, so the five shotgun
            // bullets read 12 degrees apart and symmetric about the ship.
            aim.LookAt(g.playerTr.localPosition);
            Assert.Equal("24/10 12/10 0/10 -12/10 -24/10", Fan(pm.particle[8], aim));
        }

        [Fact]
        public void GConThinsSystems13_14And19PastTheirCapsAndStopsEnemyFireAt10000Bullets()
        {
            gCon g = BossTests.Stage();
            Vector3 far = new Vector3(0f, 500f, 0f);
            // Systems 13, 14 and 19 stay at their caps of 1000, 5000 and 1000. One bullet more,
            // and the next frame halves them.
            int[] caps = { 1000, 5000, 1000 };
            for (int i = 0; i < 3; i++)
            {
                int n = new[] { 13, 14, 19 }[i];
                pm.particle[n].Clear();
                pm.Emit(n, caps[i], far);
                Host.Frame();
                Assert.Equal(caps[i], pm.particle[n].particleCount);
                pm.Emit(n, 1, far);
                Host.Frame();
                Assert.Equal(caps[i] / 2, pm.particle[n].particleCount);
            }
            // 9999 bullets in system 5 leave red fire on. The 10000th stops red ZakoA and ZakoC
            // fire, while blue and green ZakoA fire stays on.
            pm.Emit(5, 9999, far);
            Host.Frame();
            Assert.True(g.zakoA_Red_CanFire && g.zakoC_Red_CanFire);
            pm.Emit(5, 1, far);
            Host.Frame();
            Assert.False(g.zakoA_Red_CanFire || g.zakoC_Red_CanFire);
            Assert.True(g.zakoA_Blue_CanFire && g.zakoA_Green_CanFire);
        }

        [Fact]
        public void EnemyBulletsHurtAPlayersMissileByTheirSystemsPowerTimesTheHits()
        {
            gCon g = BossTests.Stage();
            var m = g.bulletPool.Spawn(g.homingMissile.prefab, new Vector3(0f, 0f, 10f), Quaternion.identity).GetComponent<PlayerMissile>();
            Transform gun = At(new Vector3(0f, 0f, 14f), 180f);
            pm.power[2] = 7f;
            pm.Emit_MultiWay(2, gun, 200f, 0f, 0.5f, 0f, 0f, 5f, 3, 1);
            Host.Run(0.1f);
            // Three system 2 bullets at power 7 each hit once: 100 - 3 × 7 = 79, and the hits
            // remove them from the system.
            Assert.Equal(100f - 3 * 7f, m.health);
            Assert.Equal(0, pm.particle[2].particleCount);
        }

        [Fact]
        public void PastersPinOneParticleToEachRegisteredObjectAndDropTheGoneOrExpiredOnes()
        {
            BossTests.Stage();
            var paster = Still("Paster").AddComponent<particlePaster>();
            paster.autoRemove = true;
            Transform a = At(Vector3.one), b = At(Vector3.forward);
            paster.Add(a);
            paster.Add(b);
            // Adding a again is ignored, so two particles follow a and b, and the first tracks a's
            // move.
            paster.Add(a);
            Host.Frame();
            a.position = new Vector3(3f, 0f, 4f);
            Host.Frame();
            Assert.Equal(new[] { a.position, b.position }, Live(paster.particle).Select(p => p.position));
            b.gameObject.SetActive(false);
            Host.Frame();
            // With autoRemove on, b is dropped once it is inactive, leaving only a.
            Assert.Equal(new[] { a }, paster.others);

            GameObject still = Still("Timed");
            ParticleSystem.MainModule main = still.GetComponent<ParticleSystem>().main;
            main.startLifetime = 1f;
            var timed = still.AddComponent<particlePaster_LifeTime>();
            Host.Frame();
            timed.Add(a);
            Host.Run(0.5f);
            timed.Add(a);
            a.position = Vector3.left;
            Host.Run(0.5f);
            // A second after the first Add, the single particle sits at a's new position. By 1.4 s
            // a is no longer registered, and by 1.7 s the particle has expired.
            Assert.Equal(new[] { Vector3.left }, Live(timed.particle).Select(p => p.position));
            Host.Run(0.4f);
            Assert.Empty(timed.others);
            Host.Run(0.3f);
            Assert.Equal(0, timed.particle.particleCount);

            // More objects than a system holds: the one with a particle is pinned, the other waits.
            Transform c = At(Vector3.right), d = At(Vector3.back);
            foreach (bool lifeTime in new[] { false, true })
            {
                GameObject small = Still("Small");
                ParticleSystem.MainModule cap = small.GetComponent<ParticleSystem>().main;
                cap.maxParticles = 1;
                cap.startLifetime = 1f;
                if (lifeTime) { var t = small.AddComponent<particlePaster_LifeTime>(); Host.Frame(); t.Add(c); t.Add(d); }
                else { var p = small.AddComponent<particlePaster>(); p.Add(c); p.Add(d); }
                Host.Frame();
                // With room for one particle, both kinds of paster pin c, the first added, and
                // leave d without one.
                Assert.Equal(new[] { c.position }, Live(small.GetComponent<ParticleSystem>()).Select(q => q.position));
            }
            Assert.Empty(Host.errors);
        }

        [Fact]
        public void CountLimiterCollisionOptimizerSpawnerAndFragmentDoTheirPartOnTheirSystems()
        {
            gCon g = BossTests.Stage();
            Vector3 far = new Vector3(0f, 500f, 0f);
            var lim = pm.particle[13].gameObject.AddComponent<ParticleCountLimitter>();
            lim.limit = 100;
            pm.Emit(13, 121, far);
            Host.Frame();
            // A limiter of 100 on system 13 holding 121 leaves 118 after one frame.
            Assert.Equal(118, pm.particle[13].particleCount);

            pm.particle[16].gameObject.AddComponent<ParticleCollisionOptimizer>().afterPar = pm.particle[19];
            pm.Emit(16, 2, new Vector3(0f, 500f, 5f));
            pm.Emit(16, 3, new Vector3(0f, 500f, 20f));
            Host.Frame();
            // The optimizer keeps the two bullets emitted at z 5 in system 16 and moves the three
            // at z 20 to its afterPar system, 19.
            Assert.Equal(new[] { 2, 3 }, new[] { pm.particle[16].particleCount, pm.particle[19].particleCount });

            var sp = pm.particle[20].gameObject.AddComponent<ParticleSpawner>();
            sp.thisParticle = pm.particle[20];
            sp.prefab = g.asteroid;
            sp.pool = "Enemy";
            pm.Emit(20, 1, far);
            ParticleSystem.Particle p = Live(pm.particle[20])[0];
            Host.Frame();
            Transform rock = g.enemyPool.GetPrefabPool(g.asteroid).spawned.Single();
            // The spawner replaces its particle with an asteroid from the Enemy pool moving at
            // twice the particle's velocity.
            Assert.Equal(p.velocity * 2f, rock.GetComponent<Rigidbody>().velocity);
            Assert.Equal(0, pm.particle[20].particleCount);

            At(new Vector3(3f, 0f, 3f)).gameObject.AddComponent<FragmentParticle>();
            pm.particle[29].Clear();
            Host.Frame();
            // A FragmentParticle placed at (3, 0, 3) adds five particles to system 29 after one
            // frame, each within 0.2 units of it.
            Assert.Equal(5, pm.particle[29].particleCount);
            Assert.All(Live(pm.particle[29]), q => Assert.True((q.position - new Vector3(3f, 0f, 3f)).magnitude < 0.2f));
        }
    }
}
