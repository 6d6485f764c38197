// The host's part: scene "0" (the game controller kept across scenes, the menu), "Screen" and the stage
// scenes "1" to "10", built in code as Unity's editor data would have held them.
using System.Collections.Generic;
using AlteDex;
using Chronos;
using MyGame;
using ParticleBulletSystem;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static class Scenes
    {
        /// <summary>
        /// Sets both the number of stage scenes registered and which stage is marked final.
        /// </summary>
        public const int Stages = 10;
        /// <summary>
        /// MenuScene fills this each time scene "0" is built. Program reads it to find and click a
        /// difficulty.
        /// </summary>
        public static Button[] difficultyButtons;

        public static void Register()
        {
            Host.Scene("0", MenuScene);
            Host.Scene("Screen", () => Go("Screen"));
            for (int i = 1; i <= Stages; i++)
            {
                // Copies the loop variable so each scene lambda keeps its own stage number. The
                // for-loop variable is shared, so without the copy every lambda would build stage
                // 11.
                int n = i;
                Host.Scene(n.ToString(), () => StageScene(n));
            }
        }

        static void MenuScene()
        {
            // Within one world this returns the same prefab set, so the pools and the stage scenes
            // refer to the same prefabs.
            Prefabs p = Prefabs.Get();
            gCon g = GameController(p);

            var loading = Go("Loading");
            loading.tag = "Loader";
            var l = Add<Loading>(loading);
            GameObject menu = Go("MainMenu", null, 5); // the scene's own menu canvas, gone when a stage loads
            Add<Canvas>(menu);
            var mainMenu = Add<MainMenu>(menu);
            l.mainMenu = menu;
            l.prefabs = new List<GameObject> { p.explosion, p.zakoA[0] };
            difficultyButtons = new Button[4];
            for (int i = 0; i < 4; i++)
            {
                // A per-iteration copy, so each button starts the game at its own difficulty.
                int dif = i;
                GameObject b = Go("Difficulty" + i, menu.transform, 5);
                difficultyButtons[i] = Add<Button>(b);
                // Reads gCon.inst at click time rather than the controller built above, so a click
                // reaches whichever controller is current by then.
                difficultyButtons[i].onClick.AddListener(() => gCon.inst.NewGame(dif));
                Add<MyButtonSound>(b);
                // Listeners run in the order they were added: NewGame first, then the OnClick
                // message to the button's components, such as MyButtonSound.
                difficultyButtons[i].onClick.AddListener(() => b.SendMessage("OnClick")); // the editor's SendMessage call
            }
            // Only the first difficulty button gets MyButton.
            Add<MyButton>(difficultyButtons[0].gameObject);
            Add<Button>(Go("Exit", menu.transform, 5)).onClick.AddListener(mainMenu.GameExit);

            // The debug keys (Pause among them) live on the game controller, kept across scenes.
            var debug = Add<MyDebug>(Go("Debug", g.transform));
            debug.mainMenu = menu;
            debug.other = Go("Other");
            Boot.LoadScreen(g);
        }

        public static gCon GameController(Prefabs p)
        {
            GameObject root = Go("GameController");
            var g = Add<gCon>(root);
            Transform tr = root.transform;
            // Four entries, matching the four difficulty buttons and the four high-score texts.
            g.highScore = new long[4];
            g.enemies = new List<Transform>();
            g.honeycombs = new List<Honeycomb>();
            g.damageWireMat = new List<Material>();
            g.wireMatOriginal = new Material(Shader.Find("Wire"));
            // Each mask has just the one bit of its layer: layer k gives 1 << k.
            g.enemyLayer = 1 << Enemy;
            g.enemyShieldLayer = 1 << EnemyShield;
            g.grazeLayer = 1 << Graze;

            // Pools, each holding the prefabs the scripts spawn into it.
            g.bulletPool = Pool("Bullet", tr);
            g.enemyPool = Pool("Enemy", tr);
            g.soundPool = Pool("Sound", tr);
            g.effectPool = Pool("Effect", tr);
            g.uiPool = Pool("UI", tr);
            g.itemPool = Pool("Item", tr);
            // Preloads each sound prefab once. The explosion and ZakoA prefabs below are preloaded
            // without the count argument.
            foreach (GameObject s in p.sounds) Preload(g.soundPool, s, 1);
            foreach (GameObject s in new[] { p.explosionSound1, p.explosionSound2, p.explosionSound3, p.itemSound, p.damageSound, p.uiSound1, p.uiSound2, p.uiSound3 })
                Preload(g.soundPool, s, 1);
            foreach (GameObject s in p.scorePopup) Preload(g.uiPool, s, 1);
            Preload(g.effectPool, p.explosion);
            Preload(g.effectPool, p.bossExplosion, 1);
            Preload(g.effectPool, p.playerExplosion, 1);
            foreach (GameObject e in p.zakoA) Preload(g.enemyPool, e);
            Preload(g.enemyPool, p.bossC, 1);

            g.megaSound = p.megaSound;
            // The cast works because each popup prefab was given a RectTransform, which replaces
            // its plain Transform. A prefab without one would throw here.
            g.scorePopup = new RectTransform[p.scorePopup.Length];
            for (int i = 0; i < p.scorePopup.Length; i++) g.scorePopup[i] = (RectTransform)p.scorePopup[i].transform;
            // n walks p.sounds in order and stops at 30, so sounds 30 to 39 are only preloaded.
            // Inserting or reordering a line shifts every sound assigned after it.
            int n = 0;
            g.vulcanSound1 = p.sounds[n++]; g.vulcanSound2 = p.sounds[n++]; g.laserShotSound1 = p.sounds[n++];
            g.laserShotSound2 = p.sounds[n++]; g.laserSound = p.sounds[n++]; g.lightningBoltSound = p.sounds[n++];
            g.plasmaSound1 = p.sounds[n++]; g.shotGunSound = p.sounds[n++]; g.roboticSound1 = p.sounds[n++];
            g.roboticSound2 = p.sounds[n++]; g.roboticSound3 = p.sounds[n++]; g.jetSound = p.sounds[n++];
            g.jetSoundBig = p.sounds[n++]; g.metalHitSound = p.sounds[n++]; g.metalHitSound3D = p.sounds[n++];
            g.metalShotSound = p.sounds[n++]; g.shatterSound1 = p.sounds[n++]; g.alertSound1 = p.sounds[n++];
            g.shieldBreakSound = p.sounds[n++]; g.shockBarrierSound = p.sounds[n++]; g.extendSound = p.sounds[n++];
            g.warpSound = p.sounds[n++]; g.barrierSound = p.sounds[n++]; g.justGuardSound = p.sounds[n++];
            g.itemHitSound = p.sounds[n++]; g.routeChangeSound = p.sounds[n++]; g.maneuverSound = p.sounds[n++];
            g.bonusSound = p.sounds[n++]; g.enemyDamageSound = p.sounds[n++]; g.laserEffect = p.sounds[n++];
            g.explosionSound1 = p.explosionSound1; g.explosionSound2 = p.explosionSound2; g.explosionSound3 = p.explosionSound3;
            g.itemSound = p.itemSound;
            g.uiSound1 = p.uiSound1; g.uiSound2 = p.uiSound2; g.uiSound3 = p.uiSound3;
            g.laser1 = p.laser1;
            g.mine = p.mine;
            // The single small spawner is wrapped in a one-element array.
            g.smallSpawner = new[] { p.smallSpawner };
            g.asteroid = p.asteroid;
            // Fortress explosions reuse the boss explosion prefab.
            g.fortressExplosion = p.bossExplosion;

            // Time: the Chronos clock that rank drives, and the beams' timer.
            Add<Timekeeper>(Go("Timekeeper", tr)).AddClock("Root");
            Add<OBRELINTime>(Go("OBRELINTime", tr));
            Add<EventSystem>(Go("EventSystem", tr));

            // Cameras.
            GameObject camRoot = Go("CamRoot", tr);
            // The view's place and tilt are on the root: the stage eases the camera's own rotation back to identity.
            camRoot.transform.localPosition = new Vector3(0f, 30f, -10f);
            // From (0, 30, -10), looking at the origin tilts the view down onto the play area.
            camRoot.transform.LookAt(Vector3.zero);
            GameObject cam = Go("Main Camera", camRoot.transform);
            cam.tag = "MainCamera";
            Add<Camera>(cam);
            g.processLayer = Add<PostProcessLayer>(cam);
            g.processVolume = Add<PostProcessVolume>(cam);
            // Post-processing starts off, with both its layer and its volume disabled.
            g.processLayer.enabled = g.processVolume.enabled = false;
            g.camGo = cam;
            g.camTr = cam.transform;
            g.camRoot = camRoot.transform;
            g.UICamera = Add<Camera>(Go("UICamera", tr));
            g.bulletKiller = Go("BulletKiller", tr).transform;

            Particles(g, tr);
            Canvas(g, tr, p);
            Player.Build(g, tr, p);
            Enemies.Preload(g, p);
            Bosses.Preload(g, p);

            // Six looping tracks. Stages pick 0 to 3 through stage % 4, and the boss spawner asks
            // for 3.
            g.bgm = new AudioSource[6];
            g.bgmVolume = new float[6];
            for (int i = 0; i < g.bgm.Length; i++)
            {
                GameObject b = Go("BGM" + i, tr);
                g.bgm[i] = Add<AudioSource>(b);
                g.bgm[i].clip = Clip("BGM" + i, 60f);
                g.bgm[i].loop = true;
                g.bgmVolume[i] = 0.7f;
                // Each track's object stays inactive, and so silent, until it is turned on.
                b.SetActive(false);
            }
            GameObject stars = Go("Stars", tr);
            Add<ParticleSystem>(stars);
            stars.SetActive(false);
            g.starParticleGo = stars;
            g.spaceObject = new GameObject[3];
            for (int i = 0; i < g.spaceObject.Length; i++)
            {
                g.spaceObject[i] = Go("SpaceObject" + i, tr);
                g.spaceObject[i].SetActive(false);
            }
            return g;
        }

        static SpawnPool Pool(string name, Transform parent)
        {
            return Add<SpawnPool>(Go(name, parent));
        }

        // The bullet and effect systems by index. Enemy bullets (2, 5, 8, 13, 14, 16, 19) hit the ship, its shield
        // and its bullets, and graze its big collider; the items (7, 26) are taken by its item trigger.
        public static readonly int[] EnemyBullets = { 2, 5, 8, 13, 14, 16, 19 };

        static void Particles(gCon g, Transform parent)
        {
            GameObject go = Go("ParticleManager", parent);
            var pm = Add<ParticleManager>(go);
            // 31 systems, indexes 0 to 30, which covers every index in EnemyBullets and the item
            // indexes 7 and 26.
            pm.particle = new ParticleSystem[31];
            pm.power = new float[31];
            for (int i = 0; i < pm.particle.Length; i++)
            {
                GameObject s = Go("Particle" + i, go.transform);
                ParticleSystem ps = Add<ParticleSystem>(s);
                ParticleSystem.MainModule main = ps.main;
                main.playOnAwake = false;
                main.maxParticles = 20000;
                main.startLifetime = 10f;
                main.startSpeed = 10f;
                main.startSize = 0.5f;
                ParticleSystem.EmissionModule em = ps.emission;
                // Emission is off, so a system shows particles only when code emits them.
                em.enabled = false;
                pm.particle[i] = ps;
                pm.power[i] = 10f;
                // Membership test: for example, i = 5 is found, so that system collides, while i =
                // 7 is not.
                if (System.Array.IndexOf(EnemyBullets, i) >= 0)
                {
                    ParticleSystem.CollisionModule col = ps.collision;
                    col.enabled = true;
                    // Enemy bullets collide only with the Player and Bullet layers.
                    col.collidesWith = (1 << Build.Player) | (1 << Bullet);
                    // Lets Unity deliver OnParticleCollision to the objects hit.
                    col.sendCollisionMessages = true;
                    // A lifetime loss of 1 removes a particle's whole lifetime on collision, so
                    // each bullet dies at its first hit.
                    col.lifetimeLoss = 1f;
                    Add<ParticleGraze>(s);
                }
            }
        }

        static void Canvas(gCon g, Transform parent, Prefabs p)
        {
            GameObject c = Go("Canvas", parent, 5);
            // The RectTransform is added before the Canvas and kept as g.canvas, which is the
            // parent of every text below.
            g.canvas = c.AddComponent<RectTransform>();
            Add<Canvas>(c);
            g.graphicRaycaster = Add<GraphicRaycaster>(c);
            Transform t = g.canvas;
            g.scoreUI = Text("Score", t);
            g.rankText = Text("Rank", t);
            g.itemText = Text("Items", t);
            g.bonusUI = Text("Bonus", t, false);
            g.bonusUI_scoreText = Text("BonusScore", g.bonusUI.transform);
            g.cautionUI = Text("Caution", t, false);
            g.stagetext = Add<TextMesh>(Go("StageText", parent));
            g.pauseUI = Go("Pause", t, 5);
            Add<Animator>(g.pauseUI);
            g.pauseUI.SetActive(false);
            g.pauseHighscoreText = Text("PauseHighScore", g.pauseUI.transform);
            g.pauseDif = Text("PauseDifficulty", g.pauseUI.transform);
            g.gameoverUI = Go("GameOver", t, 5);
            g.gameoverUI.SetActive(false);
            // These fields hold GameObjects, so only the Text's object is kept.
            g.gameoverText = Text("GameOverText", g.gameoverUI.transform, false).gameObject;
            g.newRecordText = Text("NewRecordText", g.gameoverUI.transform, false).gameObject;
            g.fadePanel = Image("Fade", t).gameObject;
            g.fadePanel.SetActive(false);
            g.highScoreTextParent = Go("HighScores", t, 5);
            g.highScoreText = new Text[4];
            for (int i = 0; i < 4; i++) g.highScoreText[i] = Text("HighScore" + i, g.highScoreTextParent.transform);
            g.pauseManager = Add<PanelManager>(Go("PauseManager", t));
            g.powerUpManager = Add<PanelManager>(Go("PowerUpManager", t));
            // The pause manager is the active panel manager at first.
            g.panelManager = g.pauseManager;

            // The in-game HUD, shown by NewGame.
            GameObject hud = Go("HUD", t, 5);
            hud.SetActive(false);
            // The HUD is the only in-game UI object and stays hidden until NewGame.
            g.inGameUI = new[] { hud };
            var health = Add<HealthUI>(Go("HealthUI", hud.transform, 5));
            health.text = Text("HealthText", health.transform);
            health.m_FillImage = Image("HealthFill", health.transform);
            health.m_FillImageBlue = Image("HealthFillBlue", health.transform);
            var items = Add<ItemUI>(Go("ItemUI", hud.transform, 5));
            items.itemLabel = Text("ItemLabel", items.transform);
            var fps = Add<FPS_UI>(Go("FPS", hud.transform, 5));
            fps.label = Text("FPSLabel", fps.transform);
            var clock = Add<Jikoku>(Go("Clock", hud.transform, 5));
            clock.text = Text("ClockText", clock.transform);
            var gauge = Add<EvadeGauge>(Go("Gauge", hud.transform, 5));
            gauge.gaugeImage = Image("GaugeFill", gauge.transform);
            gauge.gaugeImage2 = Image("GaugeFill2", gauge.transform);
            gauge.rateText = Text("GaugeRate", gauge.transform);
            // The evade gauge is also stored on the controller as rc.
            g.rc = gauge;

            PowerUp(g, t);
        }

        static void PowerUp(gCon g, Transform canvas)
        {
            GameObject panel = Go("PowerUpMenu", canvas, 5);
            Add<Animator>(panel);
            var m = Add<PowerUpMenu>(panel);
            panel.SetActive(false);
            g.powerupMenu = m;
            m.button = new Button[3];
            m.buttonText = new Text[3];
            m.itemNameText = new Text[3];
            m.uiPosition = new RectTransform[3];
            m.itemId = new int[3];
            m.buttonPrice = new uint[3];
            for (int i = 0; i < 3; i++)
            {
                // A per-iteration copy, so each button calls m.Button with its own index, from 0
                // to 2.
                int b = i;
                m.button[i] = Add<Button>(Go("Button" + i, panel.transform, 5));
                m.button[i].onClick.AddListener(() => m.Button(b));
                m.buttonText[i] = Text("Price" + i, m.button[i].transform);
                m.itemNameText[i] = Text("Name" + i, m.button[i].transform);
                m.uiPosition[i] = Go("Slot" + i, panel.transform, 5).AddComponent<RectTransform>();
                // Slots sit at x = 0, 300 and 600 in the panel.
                m.uiPosition[i].localPosition = new Vector3(i * 300f, 0f, 0f);
            }
            // Eleven item entries, each priced 100, paired with itemPrice by index.
            m.item = new Transform[11];
            m.itemPrice = new uint[11];
            for (int i = 0; i < m.item.Length; i++)
            {
                m.item[i] = Go("Item" + i, panel.transform, 5).transform;
                m.itemPrice[i] = 100;
            }
            m.nextStageButton = Add<Button>(Go("NextStage", panel.transform, 5));
            m.nextStageButton.onClick.AddListener(m.GoNextStage);
        }

        // A stage: StageController with its number, the play area, and a chain of small-enemy waves that ends in
        // a boss spawner.
        public static void StageScene(int stage)
        {
            Prefabs p = Prefabs.Get();
            GameObject sco = Go("StageController");
            var sc = Add<StageController>(sco);
            sc.stage = stage;
            // Stage 10 still gets nextStage 11. finalStage is what marks it as the end.
            sc.nextStage = (byte)(stage + 1);
            sc.finalStage = stage == Stages;
            // The music cycles through four tracks: stage 4 gives 0 and stage 5 gives 1.
            sc.bgm = stage % 4;
            sc.stageType = StageController.StageType.Space;
            sc.level = Go("Level");
            sc.demoObject = Go("Demo").transform;
            // Hidden by default. Scenery.Stage shows it for Planet stages.
            sc.demoObject.gameObject.SetActive(false);

            GameObject area = Go("PlayArea");
            // The play area spans x -40 to 40, y -25 to 25 and z -25 to 55, around its centre at z
            // = 15, so the spawn points at z = 30 lie inside it.
            area.transform.position = new Vector3(0f, 0f, 15f);
            var box = Add<BoxCollider>(area);
            box.isTrigger = true;
            box.size = new Vector3(80f, 50f, 80f); // high enough for a DroneA leaving upwards (y 20), wide enough for BossC's sweeps (x ±30)
            Add<EnemyDespawner>(area);
            // Only stage 1 gets the extra enemies from Enemies.Stage1.
            if (stage == 1) Enemies.Stage1(p);

            GameObject boss = Go("BossSpawner");
            // The boss spawner stays inactive until the waves' nextObject list names it.
            boss.SetActive(false);
            // Five bosses repeat over ten stages: stage 6 maps to index 0 and stage 10 to index 4,
            // so stages 1 and 6 share a boss.
            EnemySpawner bs = Spawner(boss, 1, new EnemySpawner.Wave { prefab = p.bosses.byStage[(stage - 1) % 5], count = 1, spawnPos1 = new Vector3(0f, 0f, 30f), spawnPos2 = new Vector3(0f, 0f, 30f) });
            bs.boss = true;
            bs.changeBGM = true;
            bs.bgm = 3;

            GameObject waves = Go("Waves");
            // The waves object stays inactive while its spawner is configured and is switched on
            // only after startWait and nextObject are set, so the spawner sees its finished setup
            // when enabled.
            waves.SetActive(false);
            // Two waves of five ZakoA each, first Blue (zakoA[0]) then Red (zakoA[1]), spawning
            // between x = -6 and 6 at z = 30.
            EnemySpawner ws = Spawner(waves, 3, new EnemySpawner.Wave { prefab = p.zakoA[0], count = 5, spawnPos1 = new Vector3(-6f, 0f, 30f), spawnPos2 = new Vector3(6f, 0f, 30f), wait = 0.3f, nextWaveWait = 1f },
                new EnemySpawner.Wave { prefab = p.zakoA[1], count = 5, spawnPos1 = new Vector3(-6f, 0f, 30f), spawnPos2 = new Vector3(6f, 0f, 30f), wait = 0.3f, nextWaveWait = 1f });
            ws.startWait = 2f;
            ws.nextObject = new[] { boss };
            waves.SetActive(true);
        }

        static EnemySpawner Spawner(GameObject go, int count, params EnemySpawner.Wave[] waves)
        {
            var s = Add<EnemySpawner>(go);
            s.wave = waves;
            s.spawnerType = EnemySpawner.SpawnerType.Count;
            s.count = count;
            // Defaults to an empty chain rather than null. StageScene overrides it for the waves.
            s.nextObject = new GameObject[0];
            return s;
        }
    }
}
