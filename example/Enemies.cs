// The host's part: the small enemies, mines, asteroids, the enemy laser and the small spawner, preloaded in the
// "Enemy" and "Bullet" pools, and the stage helper (Stage1) that spawns them.
using MyGame;
using ParticleBulletSystem;
using UnityEngine;
using static Example.Build;

namespace Example
{
    public class Enemies
    {
        public GameObject[] zakoB = new GameObject[2], zakoC = new GameObject[2], wasp = new GameObject[2], ngf = new GameObject[5];
        public GameObject zakoD, droneA, turret, laserBit;

        // Built by Prefabs (once per world); the mines, the asteroid, the laser and the small spawner go in its fields.
        public Enemies(Prefabs p)
        {
            for (int i = 0; i < 2; i++)
            {
                var c = (enemyColor)i;
                zakoB[i] = p.Enemy<ZakoB>("ZakoB_" + c, 20, 100, 2, 0.6f, p.explosion, z => { z.tr = z.transform; z.ec = c; z.gun = z.transform.Find("Gun"); });
                zakoC[i] = p.Enemy<ZakoC>("ZakoC_" + c, 60, 300, 4, 0.8f, p.explosion, z => { z.ec = c; z.gun = Guns(z.gameObject, 4); });
                wasp[i] = p.Enemy<Wasp>("Wasp_" + c, 20, 150, 2, 0.5f, p.explosion, w => { w.ec = c; w.tr = w.transform; });
            }
            for (int i = 0; i < ngf.Length; i++)
            {
                var c = (enemyColor)i;
                ngf[i] = p.Enemy<NGF>("NGF_" + c, 20, 100, 2, 0.6f, p.explosion, n => { n.ec = c; n.gun = n.transform.Find("Gun"); });
            }
            zakoD = p.Enemy<ZakoD>("ZakoD_Blue", 80, 500, 5, 0.8f, p.explosion, z => z.gun = Guns(z.gameObject, 1));
            droneA = p.Enemy<DroneA>("DroneA", 40, 300, 3, 0.6f, p.explosion, d => { });
            turret = p.Enemy<MyTurret>("Turret", 100, 500, 5, 1f, p.explosion, t =>
            {
                t.head = Child(t.gameObject, "Head", Vector3.zero);
                t.gun = new[] { Child(t.head.gameObject, "HeadGun", Vector3.forward) };
            });
            laserBit = p.Enemy<LaserBit>("LaserBit", 30, 200, 2, 0.5f, p.explosion, b =>
            {
                b.waitMin = 1f;
                b.waitMax = 3f;
                b.gun = Child(b.gameObject, "Muzzle", Vector3.forward);
                b.checkRaycast = true;
                b.layer = 1 << Enemy;
            });

            // Mines: a trigger around the body feels the ship coming near.
            for (int i = 0; i < p.mine.Length; i++)
            {
                p.mine[i] = p.Enemy<Mine>("Mine" + i, 20, 50, 1, 0.7f, p.explosion, m => { m.rb = m.GetComponent<Rigidbody>(); m.tr = m.transform; });
                var near = Add<SphereCollider>(p.mine[i]);
                near.radius = 2f;
                near.isTrigger = true;
            }
            // Asteroids are on the Ground layer: enemies pass through each other, but a DroneA grabs them.
            p.asteroid = p.Enemy<Asteroid>("Asteroid", 50, 50, 2, 1f, p.explosion, a => { a.rb = a.GetComponent<Rigidbody>(); a.gameObject.layer = Ground; });

            // The enemy laser: a stream of stretched particles along the gun's forward, played when spawned.
            p.laser1 = Prefab("Laser1", Bullet);
            ParticleSystem ps = Add<ParticleSystem>(p.laser1);
            ParticleSystem.MainModule main = ps.main;
            main.loop = false;
            main.duration = 0.3f;
            main.startSpeed = 40f;
            main.startLifetime = 2f;
            main.startSize = 0.4f;
            main.maxParticles = 20;
            ParticleSystem.EmissionModule em = ps.emission;
            em.rateOverTime = 0f;
            em.SetBursts(new[] { new ParticleSystem.Burst(0f, 1) { cycleCount = 10, repeatInterval = 0.02f } });
            p.laser1.GetComponent<ParticleSystemRenderer>().lengthScale = 3f;
            var laser = Add<MyGame.ParticleLaser>(p.laser1);
            laser.layer = 1 << Build.Player;
            laser.hitParticle = Add<ParticleSystem>(Child(p.laser1, "LaserHit", Vector3.zero).gameObject);

            // The small spawner: a carrier flying in like a ZakoA that drops small ZakoBs from the particles of a hatch
            // on its side.
            p.smallSpawner = p.Enemy<ZakoA>("SmallSpawner", 60, 300, 3, 0.8f, p.explosion, z => { z.ec = enemyColor.Teal; z.gun = z.transform.Find("Gun"); });
            Transform hatch = Child(p.smallSpawner, "Hatch", Vector3.right * 2f);
            hatch.localRotation = Quaternion.LookRotation(Vector3.right);
            ParticleSystem drop = Add<ParticleSystem>(hatch.gameObject);
            main = drop.main;
            main.startSpeed = 6f;
            em = drop.emission;
            em.rateOverTime = 1f;
            var spawner = Add<AsteroidSpawner>(hatch.gameObject);
            spawner.prefab = zakoB[0];
            spawner.thisParticle = drop;
        }

        static Transform[] Guns(GameObject g, int n)
        {
            var guns = new Transform[n];
            for (int i = 0; i < n; i++) guns[i] = Child(g, "Gun" + i, new Vector3(i - (n - 1) * 0.5f, 0f, 0.8f));
            return guns;
        }

        // Preloads them where the scripts spawn them, gives the laser the ship's colliders (it hits or grazes them) and
        // adds to the ParticleManager the green spark copy of the green bullets (system 8).
        public static void Preload(gCon g, Prefabs p)
        {
            Enemies e = p.enemies;
            foreach (GameObject go in e.zakoB) Build.Preload(g.enemyPool, go);
            foreach (GameObject go in e.zakoC) Build.Preload(g.enemyPool, go);
            foreach (GameObject go in e.wasp) Build.Preload(g.enemyPool, go);
            foreach (GameObject go in e.ngf) Build.Preload(g.enemyPool, go);
            foreach (GameObject go in p.mine) Build.Preload(g.enemyPool, go);
            foreach (GameObject go in new[] { e.zakoD, e.droneA, e.turret, e.laserBit, p.asteroid, p.smallSpawner }) Build.Preload(g.enemyPool, go);
            p.laser1.GetComponent<MyGame.ParticleLaser>().grazeCollider = g.playerColliderBig;
            p.laser1.GetComponent<MyGame.ParticleLaser>().playerCollider = g.playerCollider;
            Build.Preload(g.bulletPool, p.laser1, 2);

            ParticleManager pm = g.GetComponentInChildren<ParticleManager>(true);
            ParticleSystem spark = Add<ParticleSystem>(Go("GreenSpark", pm.transform));
            ParticleSystem.MainModule main = spark.main;
            main.playOnAwake = false;
            main.maxParticles = pm.particle[8].main.maxParticles;
            ParticleSystem.EmissionModule em = spark.emission;
            em.enabled = false;
            var gs = Add<GreenSpark>(spark.gameObject);
            gs.par = pm.particle[8];
            gs.par2 = spark;
        }

        // Stage 1's helper, whose spawn methods the stage's events call.
        public static Stage1 Stage1(Prefabs p)
        {
            Enemies e = p.enemies;
            Pickups items = Pickups.Get();
            var s = Add<Stage1>(Go("Stage1"));
            s.zakoA = e.ngf;
            s.zakoB = e.zakoB;
            s.zakoC = e.zakoC;
            s.asteroid = p.asteroid;
            s.laser = p.laser1;
            s.healthItem = items.health;
            s.crescentItem = items.crescent;
            s.powerUpItem = items.powerUp;
            s.weaponItem = items.weapon;
            return s;
        }
    }
}
