// The host's part: the player's ship with its colliders, shield, weapons, weapon wheel and item particles, and
// the prefabs its weapons spawn.
using AlteDex;
using MyGame;
using ParticleBulletSystem;
using UnityEngine;
using static Example.Build;

namespace Example
{
    public static class Player
    {
        // Weapon wheel slots: the fixed numbers the weapons use (1 lightning, 2 shooting star, 3 missiles) and the
        // rest as the scene sets them.
        public const int PlasmaGun = 0, Lightning = 1, ShootingStar = 2, Missiles = 3, Laser = 4, Barrier = 5, AntiPhaser = 6, AutoAim = 7;

        /// <summary>
        /// Order matters here. The ship and its colliders come first because Weapons and Items read
        /// the ship, ph.bigCollider and ph.itemTrigger. Pickups.Preload comes last and needs
        /// g.itemPool already on gCon.
        /// </summary>
        public static void Build(gCon g, Transform root, Prefabs p)
        {
            // The project's collision matrix: the player's bullets pass through the ship and each other.
            Physics.IgnoreLayerCollision(Bullet, Example.Build.Player);
            Physics.IgnoreLayerCollision(Bullet, Bullet);
            // The ship waits inactive (the stage shows it), so its Awake reads the difficulty chosen; gCon holds its references.
            GameObject ship = Go("Player", root, Example.Build.Player);
            ship.SetActive(false);
            ship.tag = "Player";
            // The ship's own solid sphere (radius 0.4) is the only collider on its object at this
            // point, so the GetComponent<Collider> below returns it.
            Rigidbody rb = Body(ship, 0.4f);
            g.playerGo = ship;
            g.playerTr = ship.transform;
            g.playerCollider = ship.GetComponent<Collider>();
            g.playerMove = Add<PlayerMovement>(ship);
            g.playerMove.rb = rb;
            var ph = Add<PlayerHealth>(ship);
            g.playerHealth = ph;
            ph.tr = ship.transform;
            ph.damageSound = p.damageSound;
            ph.explosionPrefab = p.playerExplosion;
            ph.shieldTransform = Child(ship, "Shield", Vector3.zero);
            // The graze sphere (radius 1.5) sits on its own Graze layer instead of the ship's
            // Player layer. It is the trigger that Items wires into every enemy bullet system.
            GameObject big = Child(ship, "GrazeCollider", Vector3.zero).gameObject;
            big.layer = Graze;
            var bigCol = Add<SphereCollider>(big);
            bigCol.radius = 1.5f;
            bigCol.isTrigger = true;
            ph.bigCollider = big;
            g.playerColliderBig = bigCol;
            // The item pickup trigger is a radius 2 sphere moved onto the Item layer, wider than
            // both the ship (0.4) and the graze sphere.
            ph.itemTrigger = Child(ship, "ItemTrigger", Vector3.zero);
            ph.itemTrigger.gameObject.layer = Item;
            var itemCol = Add<SphereCollider>(ph.itemTrigger.gameObject);
            itemCol.radius = 2f;
            itemCol.isTrigger = true;
            ph.recoveryParticle = Child(ship, "Recovery", Vector3.zero).gameObject;
            ph.recoveryParticle.SetActive(false);
            ph.lifeItem = new System.Collections.Generic.List<int> { 0 }; // the main engine; the weapon wheel adds each weapon it gives

            // ClearPlayer is an empty, inactive transform whose only link is g.clearPlayer.
            GameObject clear = Go("ClearPlayer", root);
            clear.SetActive(false);
            g.clearPlayer = clear.transform;

            Weapons(g, ship, p);
            Items(g, ph);
            Pickups.Preload(g);
        }

        static void Weapons(gCon g, GameObject ship, Prefabs p)
        {
            GameObject weapons = Go("Weapons", ship.transform.parent); // beside the ship: each weapon moves itself to it
            g.weaponsParent = weapons;
            weapons.SetActive(false); // on and off with the ship (PlayerHealth.OnEnable/OnDisable)
            Transform w = weapons.transform;

            // A mass of 0.01 means a hit passes almost no momentum to what it strikes.
            GameObject bullet = BulletPrefab<NormalShotBullet>("NormalShotBullet", b => { b.rb = b.GetComponent<Rigidbody>(); b.tr = b.transform; b.fireSound = p.sounds[30]; b.rb.mass = 0.01f; });
            g.normalShot = Add<NormalShot>(Go("NormalShot", w));
            g.normalShot.prefab = bullet;
            g.normalShot.sound = p.sounds[31];
            g.normalShot.param = new NormalShotParameter[3];
            for (int i = 0; i < 3; i++)
            {
                // There are three shot levels: level i holds 5 + 5i ammo and fires from i + 1
                // guns. That gives 5/1, 10/2 and 15/3.
                g.normalShot.param[i] = new NormalShotParameter { ammoCount = 5 + i * 5, damage = 10f, guns = new Transform[i + 1] };
                // Guns sit at x = (k - i/2) * 0.5, centred on the ship. For level 2 that is -0.5,
                // 0 and 0.5; for level 1 it is -0.25 and 0.25. They are children of the ship
                // itself, not of the Weapons holder.
                for (int k = 0; k <= i; k++) g.normalShot.param[i].guns[k] = Child(ship, "Gun" + i + "_" + k, new Vector3((k - i * 0.5f) * 0.5f, 0f, 0.5f));
            }
            // This resolves to Build.Preload through the using static, giving five pooled clones
            // in the bullet pool.
            Preload(g.bulletPool, bullet, 5);

            // The phaser bullet's collider is made a trigger.
            GameObject phaserBullet = BulletPrefab<PlayerPhaserBullet>("PhaserBullet", b => { b.rb = b.GetComponent<Rigidbody>(); b.tr = b.transform; b.hitSound = p.sounds[32]; b.GetComponent<Collider>().isTrigger = true; });
            g.phaser = Add<PlayerPhaser>(Go("Phaser", w));
            g.phaser.player = ship.transform;
            g.phaser.prefab = phaserBullet;
            g.phaser.fireSound = p.sounds[33];
            Preload(g.bulletPool, phaserBullet, 5);

            // There are eight empty slot objects, indexed by the wheel constants above. Each
            // weapon component is added to the slot at its own number.
            var slots = new GameObject[8];
            for (int i = 0; i < slots.Length; i++) slots[i] = Go("Weapon" + i, w);
            g.weapons = slots;

            GameObject bolt = BulletPrefab<PlayerPlasmaGunBolt>("PlasmaBolt", b => { b.rb = b.GetComponent<Rigidbody>(); b.tr = b.transform; b.projectile = Child(b.gameObject, "Projectile", Vector3.zero).gameObject; b.retro = Child(b.gameObject, "Retro", Vector3.zero).gameObject; b.rb.mass = 0.01f; });
            // weaponNumber equals the slot index used to add the component.
            g.plasmaGun = Add<PlayerPlasmaGun>(slots[PlasmaGun]);
            g.plasmaGun.weaponNumber = PlasmaGun;
            g.plasmaGun.prefab = bolt;
            g.plasmaGun.fireSound = p.sounds[34];
            g.plasmaGun.chargeShotSound = p.sounds[35];
            g.plasmaGun.chargeCompleteSound = p.sounds[36];
            g.plasmaGun.damage = 10;
            g.plasmaGun.health = 10;
            g.plasmaGun.explosionLayer = 1 << Enemy;
            // The twin guns are children of the plasma gun's slot, ±0.5 along x, not of the ship.
            g.plasmaGun.twinGuns = new[] { Child(slots[PlasmaGun], "TwinL", new Vector3(-0.5f, 0f, 0f)), Child(slots[PlasmaGun], "TwinR", new Vector3(0.5f, 0f, 0f)) };
            Preload(g.bulletPool, bolt, 5);

            g.lightningBolt = Add<LightningBoltWeapon>(slots[Lightning]);
            // The lightning prefab is built from the power value the LightningBoltWeapon holds
            // just after AddComponent. The chained assignment stores the prefab on the weapon and
            // keeps it for preloading.
            GameObject lightning = g.lightningBolt.prefab = WeaponParts.LightningBolt(g.lightningBolt.power);
            Preload(g.bulletPool, lightning, 2);

            // The star's shatter: the enemy explosion with a body that DoExplosion hands the star's velocity.
            GameObject starExplosion = Prefab("ShootingStarExplosion");
            Add<EnemyExplosion>(starExplosion);
            starExplosion.AddComponent<Rigidbody>().useGravity = false;
            Preload(g.effectPool, starExplosion);
            GameObject star = BulletPrefab<ShootingStarBullet>("ShootingStar", b => { b.rb = b.GetComponent<Rigidbody>(); b.tr = b.transform; b.explosionPrefab = starExplosion; b.colorChanger = Add<ColorChanger>(b.gameObject); b.colorChanger.rend = WeaponParts.Shell(b.gameObject); });
            slots[ShootingStar].AddComponent<AudioSource>();
            g.shootingStar = Add<MyGame.ShootingStar>(slots[ShootingStar]);
            g.shootingStar.prefab = star;
            g.shootingStar.speed = 20f;
            Preload(g.bulletPool, star, 2);

            GameObject missile = BulletPrefab<PlayerMissile>("Missile", b => { b.rb = b.GetComponent<Rigidbody>(); b.tr = b.transform; b.engineTr = Child(b.gameObject, "Engine", Vector3.back); b.rb.mass = 0.01f; });
            g.homingMissile = Add<MissileWeapon>(slots[Missiles]);
            g.homingMissile.prefab = missile;
            g.homingMissile.fireSound = p.sounds[37];
            // The missile spawners sit one unit either side along x, as children of the Missiles
            // slot.
            g.homingMissile.spawner = new[] { Child(slots[Missiles], "SpawnerL", new Vector3(-1f, 0f, 0f)), Child(slots[Missiles], "SpawnerR", new Vector3(1f, 0f, 0f)) };
            Preload(g.bulletPool, missile, 4);

            var pl = WeaponParts.Beam<PlayerLaser>("PlayerLaser");
            GameObject laser = pl.gameObject;
            pl.retroMat = new Material(Shader.Find("Retro"));
            pl.layerMask = 1 << Enemy;
            pl.BeamFrames = new Texture[0];
            // The player laser's beam is set to reach at most 50 units and to test only the Enemy
            // layer.
            pl.MaxBeamLength = 50f;
            pl.rayImpact = Child(laser, "Impact", Vector3.zero);
            pl.rayMuzzle = Child(laser, "Muzzle", Vector3.zero);
            g.laserWeapon = Add<LaserWeapon>(slots[Laser]);
            g.laserWeapon.weaponNumber = Laser;
            g.laserWeapon.prefab = laser;
            g.laserWeapon.damage = 10;
            g.laserWeapon.gun = new[] { Child(slots[Laser], "LaserGun", new Vector3(0f, 0f, 0.5f)) };
            Preload(g.bulletPool, laser, 2);

            g.barrier = Add<PlayerBarrier>(slots[Barrier]);
            g.barrier.weaponNumber = Barrier;
            g.barrier.barrierTr = Child(ship, "Barrier", Vector3.zero);
            // The barrier's bubble is MyShield: a kinematic body on the Player layer that stops enemy bullets while shown.
            Body(g.barrier.barrierTr.gameObject, 1f).isKinematic = true;
            Add<MyShield>(g.barrier.barrierTr.gameObject);
            Physics.IgnoreLayerCollision(Example.Build.Player, Example.Build.Player);
            // The bubble starts hidden.
            g.barrier.barrierTr.gameObject.SetActive(false);

            // The AntiPhaser projectile gets a healthMax of 50 and a ColorChanger driving the
            // renderer that WeaponParts.Shell returns.
            GameObject anti = BulletPrefab<MyGame.AntiPhaser>("AntiPhaser", b => { b.tr = b.transform; b.healthMax = 50f; b.colorChanger = Add<ColorChanger>(b.gameObject); b.colorChanger.rend = WeaponParts.Shell(b.gameObject); });
            var ap = Add<AntiPhaserWeapon>(slots[AntiPhaser]);
            ap.weaponNumber = AntiPhaser;
            ap.prefab = anti;
            ap.sound = p.sounds[38];
            Preload(g.bulletPool, anti, 2);

            GameObject aimBullet = BulletPrefab<AutoAimBullet>("AutoAimBullet", b => { b.rb = b.GetComponent<Rigidbody>(); b.tr = b.transform; b.fireSound = p.sounds[39]; b.rb.mass = 0.01f; });
            g.autoAim = Add<MyGame.AutoAim>(slots[AutoAim]);
            g.autoAim.weaponNumber = AutoAim;
            g.autoAim.player = ship.transform;
            g.autoAim.prefab = aimBullet;
            g.autoAim.gun = new[] { Child(slots[AutoAim], "AimL", new Vector3(-0.5f, 0f, 0f)), Child(slots[AutoAim], "AimR", new Vector3(0.5f, 0f, 0f)) };
            Preload(g.bulletPool, aimBullet, 5);

            // The charge shot ray has no wheel slot: it is only stored as g.chargeRayPrefab, sends
            // damage to the Enemy layer and keeps one pooled copy.
            var cr = WeaponParts.Beam<ChargeShotRay>("ChargeRay");
            GameObject ray = cr.gameObject;
            cr.layerMask = 1 << Enemy;
            cr.sendDamage = true;
            cr.BeamFrames = new Texture[0];
            cr.MaxBeamLength = 50f;
            g.chargeRayPrefab = ray;
            Preload(g.bulletPool, ray, 1);

            // The weapon wheel, shown by the stage.
            GameObject wheel = Go("WeaponSelector", ship.transform.parent);
            wheel.SetActive(false);
            var ws = Add<WeaponSelector>(wheel);
            g.weaponSelector = ws;
            ws.weaponsParent = Go("Wheel", wheel.transform).transform;
            ws.weaponsParent.gameObject.SetActive(false);
            ws.weaponName = new[] { "Plasma Gun", "Lightning Bolt", "Shooting Star", "Homing Missile", "Laser", "Barrier", "Anti Phaser", "Auto Aim" };
            ws.weaponBreakText = new string[8];
            ws.weaponIcon = new Transform[8];
            ws.noneIcon = new Transform[8];
            ws.weaponNameCanvas = new GameObject[8];
            ws.canUse = new bool[8];
            ws.level = new int[8];
            for (int i = 0; i < 8; i++)
            {
                ws.weaponBreakText[i] = ws.weaponName[i] + " Broken!!";
                // Icons are spread 45° apart on a circle of radius 3 around the wheel. Slot 2
                // (90°) lands at (3, 0, 0) and slot 4 (180°) at (0, 0, -3).
                Quaternion at = Quaternion.Euler(0f, i * 45f, 0f);
                ws.weaponIcon[i] = Child(ws.weaponsParent.gameObject, "Icon" + i, at * Vector3.forward * 3f);
                ws.noneIcon[i] = Child(ws.weaponsParent.gameObject, "None" + i, at * Vector3.forward * 3f);
                // Each name object is made on the UI layer under g.canvas, not under the wheel.
                ws.weaponNameCanvas[i] = Go("Name" + i, g.canvas, 5);
            }
            // Only the plasma gun and the barrier start usable, and they are the initial primary
            // and secondary weapons.
            ws.canUse[PlasmaGun] = ws.canUse[Barrier] = true;
            g.nowFire1 = PlasmaGun;
            g.nowFire2 = Barrier;
            ws.axisTr = Child(ws.weaponsParent.gameObject, "Axis", Vector3.zero);
            ws.blueSphere = Child(ws.weaponsParent.gameObject, "BlueSphere", Vector3.zero);
            ws.blueSphere.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            ws.greenSphere = Child(ws.weaponsParent.gameObject, "GreenSphere", Vector3.zero);
            ws.greenSphere.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        }

        // A player projectile: rigidbody and sphere collider on the Bullet layer, behaviour T.
        static GameObject BulletPrefab<T>(string name, System.Action<T> setup) where T : Component
        {
            // The projectile is on the Bullet layer with a solid 0.3 sphere. The setup callback
            // runs on the new component before the prefab is returned, so it can fetch the
            // Rigidbody that Body just added.
            GameObject b = Prefab(name, Bullet);
            Body(b, 0.3f);
            setup(Add<T>(b));
            return b;
        }

        // The field items (system 7) and the homing items (26), taken by the ship's item trigger.
        static void Items(gCon g, PlayerHealth ph)
        {
            // Passing true also finds the ParticleManager when it or its parents are inactive.
            ParticleManager pm = g.GetComponentInChildren<ParticleManager>(true);
            Collider graze = ph.bigCollider.GetComponent<Collider>();
            // Each enemy bullet system in Scenes.EnemyBullets reports particles entering or inside
            // the graze sphere through trigger callbacks.
            foreach (int i in Scenes.EnemyBullets)
            {
                ParticleSystem.TriggerModule gt = pm.particle[i].trigger;
                gt.enabled = true;
                gt.SetCollider(0, graze);
                gt.inside = gt.enter = ParticleSystemOverlapAction.Callback;
            }
            Collider trigger = ph.itemTrigger.GetComponent<Collider>();
            // This runs two passes: n = 0 sets up system 7, and n = 1 sets up system 26.
            for (int n = 0; n < 2; n++)
            {
                ParticleSystem par = pm.particle[n == 0 ? 7 : 26];
                ParticleSystem.TriggerModule tm = par.trigger;
                tm.enabled = true;
                tm.SetCollider(0, trigger);
                tm.inside = ParticleSystemOverlapAction.Callback;
                // Items drift down the screen (towards -z) at 3, living the 10 s the homing reckons with.
                par.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                ParticleSystem.MainModule main = par.main;
                main.startSpeed = 3f;
                main.startLifetime = 10f;
                GameObject mirror = Go("Mirror", par.transform);
                ParticleSystem par2 = Add<ParticleSystem>(mirror);
                ParticleSystem.MainModule main2 = par2.main;
                main2.playOnAwake = false; // only shows the copies ItemParticle sets
                if (n == 0)
                {
                    // Only the field items (system 7) are stored on gCon as g.itemParticle.
                    var ip = Add<ItemParticle>(par.gameObject);
                    ip.num = 7;
                    ip.par = par;
                    ip.par2 = par2;
                    ip.normalItem = true;
                    g.itemParticle = ip;
                }
                else
                {
                    // The homing items (system 26) use ItemParticle2 with homing set, and no gCon
                    // field holds it.
                    var ip = Add<ItemParticle2>(par.gameObject);
                    ip.num = 26;
                    ip.par = par;
                    ip.par2 = par2;
                    ip.homing = true;
                }
            }
        }
    }
}
