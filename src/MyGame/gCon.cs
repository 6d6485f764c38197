/*
 * Runs game-wide state for a shooter as one persistent object: score, item count, rank, high
 * scores, background music, pause, stage transitions and game over. It also gives enemies and
 * weapons shared helpers for firing particle bullets, spawning pooled sounds and items, and
 * leading shots at the player. Awake sets the static instance, caches WaitForSeconds objects and
 * loads high scores; Start fetches pools and fills a 60-sample window of player displacement.
 * FixedUpdate rolls that window every physics step, and the prediction helpers read it. LateUpdate
 * thins crowded particle systems, then updates music, rank, score text, item text and enemy fire
 * flags in a fixed order. Many helpers write shared scratch fields (hogeVec, hogeFloat, hogeInt),
 * so those fields only hold the result of the most recent call.
 */
using System.Collections;
using System.Collections.Generic;
using ParticleBulletSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Chronos;
using DG.Tweening;
using PathologicalGames;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Rendering;

namespace MyGame
{
    public class gCon : MonoBehaviour
    {
        /// <summary>
        /// Colour constants used as the red-to-green ends of the wire-material gradient and for UI
        /// flashes: red on a failed purchase or a rank drop, blue on a rank rise, white as the fade
        /// target.
        /// </summary>
        public Color32 green32 = Color.green;
        public Color32 red32 = Color.red;
        public Color32 blue32 = Color.blue;
        public Color32 white32 = Color.white;
        public Color32 cyan32 = Color.cyan;

        /// <summary>
        /// Assigned in Awake, so other scripts reach shared state through this field from then on.
        /// </summary>
        public static gCon inst;
        /// <summary>
        /// NewGame loads the scene whose name is this number as text, so 1 loads scene "1".
        /// </summary>
        public int firstStage = 1;
        /// <summary>
        /// While this is zero, CheckRank does nothing; Pause also ignores calls while it is zero or
        /// below.
        /// </summary>
        public int stage;
        [HideInInspector]
        public GameObject playerGo;
        [HideInInspector]
        public Transform playerTr;
        [HideInInspector]
        public Collider playerCollider;
        [HideInInspector]
        public Collider playerColliderBig;
        public PlayerHealth playerHealth;
        [HideInInspector]
        public PlayerMovement playerMove;
        public GameObject shieldObject;

        public NormalShot normalShot;
        public PlayerPlasmaGun plasmaGun;
        public AutoAim autoAim;
        public PlayerPhaser phaser;
        public GameObject weaponsParent;
        public MissileWeapon homingMissile;
        public ShootingStar shootingStar;
        public LightningBoltWeapon lightningBolt;
        public GameObject chargeRayPrefab;
        public LaserWeapon laserWeapon;
        public PlayerBarrier barrier;


        /// <summary>
        /// Once set, the score text stops updating, rank stops changing and CheckBGM turns every
        /// track off.
        /// </summary>
        public bool gameover;
        /// <summary>
        /// Increased by GetScore, GetBonus and MegaRate; CheckScore copies it to the UI only when
        /// it changes.
        /// </summary>
        public long score;
        public Text scoreUI;
        public TextMesh stagetext;
        public RectTransform canvas;
        public GameObject pauseUI;
        public Text pauseHighscoreText;
        public Text pauseDif;
        [HideInInspector]
        public bool isPause;
        public Camera UICamera;
        /// <summary>
        /// MegaRate reads this and megaSound at the score multiplier, which can be 1, 2, 4, 8 or
        /// 16, so both arrays are indexed up to 16; GetScore always uses entry 2.
        /// </summary>
        public RectTransform[] scorePopup;
        public GameObject[] megaSound;

        public float masterVolume = 0.7f;
        /// <summary>
        /// Index of the track to play. A value equal to bgm.Length means no track: CheckBGM lowers
        /// larger values to that, and Pause checks it before touching bgm.
        /// </summary>
        public int nowBGM;
        public AudioSource[] bgm;
        /// <summary>
        /// Target volume for each bgm entry, matched by index.
        /// </summary>
        public float[] bgmVolume;

        public SpawnPool bulletPool;
        public SpawnPool enemyPool;
        public SpawnPool soundPool;
        public SpawnPool effectPool;
        public SpawnPool uiPool;
        public SpawnPool itemPool;
        public GameObject[] mine;
        public GameObject[] smallSpawner;
        public GameObject asteroid;

        public GameObject vulcanSound1;
        public GameObject vulcanSound2;
        public GameObject laserShotSound1;
        public GameObject laserShotSound2;
        public GameObject laserSound;
        public GameObject lightningBoltSound;
        public GameObject plasmaSound1;
        public GameObject shotGunSound;
        public GameObject explosionSound1;
        public GameObject explosionSound2;
        public GameObject explosionSound3;
        public GameObject roboticSound1;
        public GameObject roboticSound2;
        public GameObject roboticSound3;
        public GameObject jetSound;
        public GameObject jetSoundBig;
        public GameObject metalHitSound;
        public GameObject metalHitSound3D;
        public GameObject metalShotSound;
        public GameObject shatterSound1;
        public GameObject alertSound1;
        public GameObject uiSound1;
        public GameObject uiSound2;
        public GameObject uiSound3;
        public GameObject shieldBreakSound;
        public GameObject shockBarrierSound;
        public GameObject extendSound;
        public GameObject warpSound;
        public GameObject barrierSound;
        public GameObject justGuardSound;
        public GameObject itemHitSound;
        public GameObject routeChangeSound;
        public GameObject maneuverSound;
        public GameObject bonusSound;
        public GameObject enemyDamageSound;

        public GameObject laser1;
        public GameObject laserEffect;
        public GameObject itemSound;
        public GameObject gameoverUI;
        public GameObject gameoverText;
        public GameObject newRecordText;
        public GameObject fadePanel;
        public GameObject[] inGameUI;
        public Text bonusUI;
        public Text bonusUI_scoreText;
        public float bonusTime;
        /// <summary>
        /// Item currency: raised by GetItem, spent by UseItem and UseItemAndGauge, and reset per
        /// difficulty in NewGame.
        /// </summary>
        public uint item;
        public Text itemText;
        /// <summary>
        /// Last item value shown, so the item text is only reformatted when the count changes.
        /// </summary>
        private uint lastItem;
        public WaitForSeconds wfs001;
        public WaitForSeconds wfs002;
        public WaitForSeconds wfs003;
        public WaitForSeconds wfs005;
        public WaitForSeconds wfs01;
        public WaitForSeconds wfs015;
        public WaitForSeconds wfs02;
        public WaitForSeconds wfs025;
        public WaitForSeconds wfs03;
        public WaitForSeconds wfs05;
        public WaitForSeconds wfs1;
        public WaitForSeconds wfs15;
        public WaitForSeconds wfs2;
        public WaitForSeconds wfs3;
        public WaitForSeconds wfs5;
        public WaitForSeconds wfs7;
        public WaitForSeconds wfs100;
        /// <summary>
        /// Entry i waits i * 0.01 seconds, from 0 to 9.99 s. WaitSeond and the random-wait helpers
        /// pick from this table instead of allocating a new WaitForSeconds.
        /// </summary>
        public WaitForSeconds[] wfs = new WaitForSeconds[1000];
        /// <summary>
        /// Horizontal plane through the origin, built in Awake; SpawnItem projects raised positions
        /// onto it.
        /// </summary>
        private Plane plane;
        private Ray ray;
        private float enter;

        [HideInInspector]
        public List<Vector3> hogeVecList = new List<Vector3>();
        public List<Transform> enemies;
        private List<bool> boolList = new List<bool>();

        public LayerMask enemyShieldLayer;
        public LayerMask grazeLayer;
        public LayerMask enemyLayer;
        private int particleLength;
        /// <summary>
        /// The last 60 player displacements, one per physics step, oldest at index 0 and newest at
        /// 59; PlayerMovementPrediction treats 60 samples as one second.
        /// </summary>
        private List<Vector3> pVecs;
        private Vector3 pVec;
        /// <summary>
        /// Mean per-step displacement over the newest 20 samples, refreshed each FixedUpdate.
        /// </summary>
        [HideInInspector]
        public Vector3 rbVec;
        /// <summary>
        /// Mean per-step displacement over all 60 samples.
        /// </summary>
        [HideInInspector]
        public Vector3 rbVecLong;
        [HideInInspector]
        public Vector3 hogeVec;
        [HideInInspector]
        public Vector2 hogeVec2;
        [HideInInspector]
        public float hogeFloat;
        [HideInInspector]
        public int hogeInt;
        [HideInInspector]
        public ParticleSystem hogeParticleSystem;
        [HideInInspector]
        public Collider[] hogeColliders;
        [HideInInspector]
        public Color32 hogeColor32;
        [HideInInspector]
        public Rigidbody hogeRb;
        [HideInInspector]
        public Renderer hogeRend;
        [HideInInspector]
        public Transform hogeTr;
        [HideInInspector]
        public GameObject hogeGo;
        private Transform bestTarget;
        private float closestDistanceSqr;
        private Vector3 currentPosition;
        private Vector3 directionToTarget;
        private float dSqrToTarget;
        private List<Transform> targets;

        public int saveCount;
        [HideInInspector]
        private int lastX16;
        [HideInInspector]
        private int lastX8;
        [HideInInspector]
        private int lastX4;
        private uint extendScore;
        /// <summary>
        /// Set when the return to the menu starts, so repeated GoMainMenu calls launch only one
        /// coroutine.
        /// </summary>
        private bool goMainMenu;

        /// <summary>
        /// High scores indexed by difficulty 0 to 3, loaded and saved under the ES3 key
        /// "HighScore".
        /// </summary>
        public long[] highScore;
        public Text[] highScoreText;
        public GameObject highScoreTextParent;
        /// <summary>
        /// Set by DoSave when the score beats the stored record; it picks the game-over message and
        /// the clear text.
        /// </summary>
        public bool high;
        public ItemParticle itemParticle;

        public int fps;
        public GraphicRaycaster graphicRaycaster;
        private long lastScore;
        public StageController sc;
        /// <summary>
        /// Gauge used for grazing and for the gauge-spending helpers.
        /// </summary>
        public EvadeGauge rc;
        /// <summary>
        /// Speed multiplier: CheckRank copies it to the Chronos "Root" clock, and the rank-scaled
        /// waits divide by it.
        /// </summary>
        public float rank;
        public Text rankText;
        /// <summary>
        /// Highest rank reached, updated at the end of CheckRank.
        /// </summary>
        public float highRank;
        /// <summary>
        /// CheckRank never lets rank fall below this.
        /// </summary>
        public float minRank = 1f;
        /// <summary>
        /// Rank in hundredths at the last text refresh; for example 1.237 is stored as 123.
        /// </summary>
        public int lastRankX100;
        /// <summary>
        /// Integer part of rank at the last check, used to decide whether to flash the rank text
        /// blue or red.
        /// </summary>
        private int lastRankInt;
        public List<Honeycomb> honeycombs;
        public Transform bulletKiller;
        private int frameCount;
        public ParticleCollisionEvent hogeParticleCollisionEvent;
        public List<ParticleCollisionEvent> hogeCollisionEvents = new List<ParticleCollisionEvent>();
        public List<ParticleCollisionEvent> defaultCollisionEvents = new List<ParticleCollisionEvent>();
        /// <summary>
        /// Recomputed every LateUpdate: each flag is true only while its bullet particle system
        /// holds fewer than 10000 particles.
        /// </summary>
        public bool zakoA_Blue_CanFire;
        public bool zakoA_Red_CanFire;
        public bool zakoA_Green_CanFire;
        public bool zakoC_Red_CanFire;
        /// <summary>
        /// Size multipliers applied to bullets in BlueShot, RedShot and RedAnyWayShot.
        /// </summary>
        public float blueSize = 1f;
        public float redSize = 1f;
        public float greenSize = 1f;
        public int[] scoreRate = new int[] { 16, 8, 4, 2, 1 };
        /// <summary>
        /// Squared-distance limits for MegaRate, matching radii of 3, 6, 9 and 12 units, with the
        /// last entry catching everything farther.
        /// </summary>
        private int[] megaRateDis = new int[] { 9, 36, 81, 144, int.MaxValue };
        /// <summary>
        /// Multiplier paired by index with megaRateDis, so a kill inside squared distance 9 scores
        /// x16 and one beyond 144 scores x1.
        /// </summary>
        public int[] scoreRateDis = new int[] { 16, 8, 4, 2, 1 };

        /// <summary>
        /// Weapon numbers bound to the Fire1 and Fire2 buttons; the CheckFire helpers compare
        /// against these.
        /// </summary>
        public int nowFire1;
        public int nowFire2;
        public GameObject[] weapons;
        public WeaponSelector weaponSelector;
        public Text cautionUI;
        public float cautionTime;
        public GameObject[] spaceObject;
        /// <summary>
        /// Quality level read in Awake; level 0 sets retro, and NewGame picks camera settings from
        /// it.
        /// </summary>
        [HideInInspector]
        public int quality;
        [HideInInspector]
        public float zMax;
        [HideInInspector]
        public float zMin;
        public Material wireMatOriginal;
        /// <summary>
        /// Filled by SetUpWireMaterial with 10 materials, from red at index 0 toward green at index
        /// 9; GetWireColorNum returns an index into it.
        /// </summary>
        public List<Material> damageWireMat;

        public PowerUpMenu powerupMenu;
        public PanelManager panelManager;
        public PanelManager powerUpManager;
        public PanelManager pauseManager;
        public int difficulty;
        public GameObject camGo;
        public PostProcessLayer processLayer;
        public PostProcessVolume processVolume;
        public Transform camTr;
        public Transform camRoot;
        /// <summary>
        /// Seconds of play per time-based rank step of 0.01, set by NewGame.
        /// </summary>
        private float rankupWait;
        /// <summary>
        /// Score gained per score-based rank step of 0.01, set by NewGame.
        /// </summary>
        private int rankupScore;
        public bool retro;
        public GameObject starParticleGo;
        public Transform clearPlayer;
        [HideInInspector]
        public Material[] hogeMats;
        public GameObject fortressExplosion;

        [HideInInspector]
        public int bulletHellCount;

        private ParticleSystem.EmissionModule hogeEmissionMoudule;
        private Vector3 playerLastPos;
        /// <summary>
        /// Score gained since the last score-based rank step, with any excess carried over.
        /// </summary>
        private long miniRank;
        private float miniRankTime;

        private float shotGunRedSpeed;
        /// <summary>
        /// Kills in the current combo, capped at 16 and reset when MegaRate calls are too far
        /// apart.
        /// </summary>
        private long destroyCombo;
        private double destroySqrDistance;
        /// <summary>
        /// Time of the last MegaRate call, used to decide whether the combo has lapsed.
        /// </summary>
        private double lastDestroyTime;
        private GameObject popupGo;
        /// <summary>
        /// Score multiplier chosen by the latest MegaRate call.
        /// </summary>
        private int nowRate;
        private long comboRate;
        private float heal;
        /// <summary>
        /// BarrierSound plays again only after this time.
        /// </summary>
        private float nextBarrierTime;
        /// <summary>
        /// Bullet travel time used by the most recent PlayerMovementPrediction call.
        /// </summary>
        public float requireTime;
        /// <summary>
        /// Frame stamps for the sound throttles: each sound plays at most once per rendered frame.
        /// </summary>
        private int lastVulcan1;
        private int lastLaserShot1;
        private int lastGraze;
        private int lastExplosionSound;
        private int lastItemHit;
        /// <summary>
        /// Default collision event used only to pad the list in ReceiveParticleDamage up to the
        /// size the particle system needs.
        /// </summary>
        private ParticleCollisionEvent pce;
        /// <summary>
        /// Minimum list size the particle system reports for GetCollisionEvents.
        /// </summary>
        private int safeLength;
        private float particlePower;

        /// <summary>
        /// Sets up the singleton and keeps it across scene loads, because NewGame and GoNextStage
        /// replace scenes while this object keeps score and state; GoMainMenuCoroutine and GameOver
        /// destroy it on the way back to scene "0".
        /// </summary>
        void Awake()
        {
            inst = this;
            DontDestroyOnLoad (this.gameObject);

            // Quality level 0 turns on retro mode, which makes SelectSpaceObject do nothing.
            quality = QualitySettings.GetQualityLevel ();
            retro = quality == 0;

            wfs001 = new WaitForSeconds (0.01f);
            wfs002 = new WaitForSeconds (0.02f);
            wfs003 = new WaitForSeconds (0.03f);
            wfs005 = new WaitForSeconds (0.05f);
            wfs01 = new WaitForSeconds (0.1f);
            wfs015 = new WaitForSeconds (0.15f);
            wfs02 = new WaitForSeconds (0.2f);
            wfs025 = new WaitForSeconds (0.25f);
            wfs03 = new WaitForSeconds (0.3f);
            wfs05 = new WaitForSeconds (0.5f);
            wfs1 = new WaitForSeconds (1f);
            wfs15 = new WaitForSeconds (1.5f);
            wfs2 = new WaitForSeconds (2f);
            wfs3 = new WaitForSeconds (3f);
            wfs5 = new WaitForSeconds (5f);
            wfs7 = new WaitForSeconds (7f);
            wfs100 = new WaitForSeconds (10f);
            // Fills the lookup table, so wfs[150] waits 1.5 s and wfs[999] waits 9.99 s.
            for (int i = 0; i < wfs.Length; i++) {
                wfs [i] = new WaitForSeconds ((float)(0.01 * i));
            }

            // Its normal is up and it passes through the origin, so SpawnItem's ray hits it at y =
            // 0.
            plane = new Plane (Vector3.up, Vector3.zero);
            targets = new List<Transform>();

            // Resets the time scale, because Pause sets it to 0 and GameOver slows it to 0.3.
            Time.timeScale = 1f;
            DOTween.Init ();

            // Loads saved high scores into highScore and the menu texts before the wire materials
            // are built.
            LoadSave ();
            SetUpWireMaterial ();
        }

        // Use this for initialization
        void Start ()
        {
            // The bullet, enemy and sound pools are found by name; uiPool, effectPool and itemPool
            // keep whatever was set in the Inspector.
            bulletPool = PoolManager.Pools ["Bullet"];
            enemyPool = PoolManager.Pools ["Enemy"];
            soundPool = PoolManager.Pools ["Sound"];
            pVecs = new List<Vector3> ();
            // Seeds 60 zero samples so the window is full from the first physics step and indexes
            // 0 to 59 always exist for the prediction loops.
            for (int i = 0; i < 60; i++) {
                pVecs.Add (Vector3.zero);
            }
            // pVec is the running sum of the pVecs window, which starts as all zeros here.
            pVec = Vector3.zero;
            extendScore = 1000000;
            goMainMenu = false;
            // vSync paces each frame, and a target frame rate of -1 leaves the pacing to vSync.
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
            // Records the starting integer rank so the first CheckRank does not flash the rank
            // text.
            lastRankInt = (int)rank;
        }

        /// <summary>
        /// A positive rate turns the star particles on, with emission scaled by quality: level 2
        /// with rate 10 gives (2 + 1) * 10 = 30 particles per second. Zero or a negative rate turns
        /// them off.
        /// </summary>
        public void SetStar (int rate)
        {
            if (rate > 0) {
                hogeParticleSystem = starParticleGo.GetComponent<ParticleSystem> ();
                hogeEmissionMoudule = hogeParticleSystem.emission;
                hogeEmissionMoudule.rateOverTime = (QualitySettings.GetQualityLevel () + 1) * rate;
                if (!starParticleGo.activeSelf) {
                    starParticleGo.SetActive (true);
                }

            } else {
                if (starParticleGo.activeSelf) {
                    starParticleGo.SetActive (false);
                }
            }
        }

        /// <summary>
        /// Each physics step drops the oldest displacement, appends the newest and keeps pVec as
        /// the running sum, then derives both averages. For example, a player moving a steady 0.1
        /// units per step gives rbVec = rbVecLong = 0.1 once the window is full. playerMove must be
        /// assigned before physics starts.
        /// </summary>
        void FixedUpdate ()
        {
            // The oldest sample is subtracted before it is removed so that pVec stays equal to the
            // sum of the list.
            pVec -= pVecs [0];
            pVecs.RemoveAt (0);

            // playerLastPos starts at zero, so the very first sample is the player's whole
            // starting position.
            hogeVec = playerMove.rb.position - playerLastPos;
            pVecs.Add (hogeVec);


            pVec += hogeVec;
            rbVecLong = pVec / 60;

            // Indexes 40 to 59 are the newest 20 samples; dividing by 20 gives their mean.
            rbVec = Vector3.zero;
            for (int i = 40; i < 60; i++) {
                rbVec += pVecs [i];
            }
            rbVec /= 20;

            // Stored after sampling, so the next step measures movement since this one.
            playerLastPos = playerMove.rb.position;
        }

        /// <summary>
        /// Builds 10 copies of the wire material with the colour stepped from red toward green.
        /// Index i is written, so the list must start empty for entries 0 to 9 to be these copies.
        /// </summary>
        private void SetUpWireMaterial ()
        { 
            for (int i = 0; i < 10; i++) {
                damageWireMat.Add (new Material (wireMatOriginal.shader));
                damageWireMat [i].CopyPropertiesFromMaterial (wireMatOriginal);
                // Lerps by i / 10, so index 0 is pure red, index 5 is halfway and index 9 is 90%
                // of the way to green.
                hogeColor32 = Color32.Lerp (red32, green32, i / 10f);
                damageWireMat [i].SetColor ("_WColor", hogeColor32);
            }
        }

        /// <summary>
        /// Averages the newest frame samples, giving mean per-step displacement; frame 20 gives the
        /// same as rbVec. frame must be at most 60, and zero or below returns zero.
        /// </summary>
        public Vector3 GetDeviationVector (int frame)
        {
            if (frame > 0) {
                hogeVec = Vector3.zero;
                for (int i = 60 - frame; i < 60; i++) {
                    hogeVec += pVecs [i];
                }
                hogeVec /= frame;
                return hogeVec;
            }
            return Vector3.zero;
        }

        // Update is called once per frame
        void Update ()
        {
            // Cached once per frame for the sound throttles below, which compare against it.
            frameCount = Time.frameCount;

            // Keeps the bullet-clearing object on the main camera every frame.
            bulletKiller.position = Camera.main.transform.position;
            bulletKiller.rotation = Camera.main.transform.rotation;
            // Hides the bonus and caution texts once the time set by GetBonus, CautionText or the
            // stage texts has passed.
            if (bonusUI.gameObject.activeSelf && bonusTime < Time.time) {
                bonusUI.gameObject.SetActive (false);
            }
            if (cautionUI.gameObject.activeSelf && cautionTime < Time.time) {
                cautionUI.gameObject.SetActive (false);
            }
            // While paused, the time scale is forced back to 0 every frame, until Pause_Release
            // clears isPause.
            if (isPause) {
                Time.timeScale = 0;
            }
        }

        /// <summary>
        /// When particle system 13 or 19 holds more than 1000 particles, or system 14 more than
        /// 5000, zeroes the lifetime of every even-indexed particle and writes them back, roughly
        /// halving the count. For example, 1200 particles lose 600. Then it runs the per-frame
        /// checks.
        /// </summary>
        void LateUpdate ()
        {
            // The particle check comes first so that a missing system is skipped rather than read.
            if (ParticleManager.manager.particle [13] &&
                ParticleManager.manager.particle [13].particleCount > 1000) {
                particleLength = ParticleManager.manager.particle [13].
                                    GetParticles (ParticleManager.manager.particles [13]);
                // Stepping by 2 kills particles 0, 2, 4 and so on, leaving the odd ones alive.
                for (int i = 0; i < particleLength; i += 2) {
                    ParticleManager.manager.particles [13] [i].
                                remainingLifetime = 0;
                }
                // SetParticles must be called with the same length, or the changed lifetimes are
                // not applied.
                ParticleManager.manager.particle [13].
                            SetParticles (ParticleManager.manager.particles [13], particleLength);
            }
            if (ParticleManager.manager.particle [14] &&
                ParticleManager.manager.particle [14].particleCount > 5000) {
                particleLength = ParticleManager.manager.particle [14].
                                    GetParticles (ParticleManager.manager.particles [14]);
                for (int i = 0; i < particleLength; i += 2) {
                    ParticleManager.manager.particles [14] [i].
                                remainingLifetime = 0;
                }
                ParticleManager.manager.particle [14].
                            SetParticles (ParticleManager.manager.particles [14], particleLength);
            }
            if (ParticleManager.manager.particle [19] &&
                ParticleManager.manager.particle [19].particleCount > 1000) {
                particleLength = ParticleManager.manager.particle [19].
                                    GetParticles (ParticleManager.manager.particles [19]);
                for (int i = 0; i < particleLength; i += 2) {
                    ParticleManager.manager.particles [19] [i].
                                remainingLifetime = 0;
                }
                ParticleManager.manager.particle [19].
                            SetParticles (ParticleManager.manager.particles [19], particleLength);
            }
            // CheckRank must run before CheckScore: CheckRank measures score against lastScore,
            // and CheckScore then sets lastScore to score. In the other order, score-based rank
            // growth would never see a gain.
            CheckBGM ();

            CheckRank ();
            CheckScore ();
            CheckItem ();
            CheckEnemyCanFire ();
        }

        /// <summary>
        /// Each flag is true only while its bullet particle system holds fewer than 10000
        /// particles; the zakoC red flag reads the same system 5 as the zakoA red flag.
        /// </summary>
        private void CheckEnemyCanFire ()
        {
            zakoA_Red_CanFire = ParticleManager.manager.particle [5].particleCount < 10000;
            zakoA_Blue_CanFire = ParticleManager.manager.particle [2].particleCount < 10000;
            zakoA_Green_CanFire = ParticleManager.manager.particle [8].particleCount < 10000;
            zakoC_Red_CanFire = ParticleManager.manager.particle [5].particleCount < 10000;
        }

        /// <summary>
        /// Reformats the item count only when it changes, using "N0" group separators (1200 becomes
        /// 1,200 in an English culture), and fades the red warning from UseItem back to white at 3
        /// * deltaTime per frame.
        /// </summary>
        private void CheckItem ()
        {
            if (lastItem != item) {
                itemText.text = item.ToString ("N0");
            }
            lastItem = item;
            if (itemText.color != Color.white) {
                itemText.color = Color32.Lerp (itemText.color, white32, Time.deltaTime * 3);
            }
        }

        /// <summary>
        /// Refreshes the score text only when the score changed and the game is not over; on a
        /// long, "#,0.###" gives a grouped whole number.
        /// </summary>
        private void CheckScore ()
        {
            if (score != lastScore && !gameover) {
                scoreUI.text = score.ToString ("#,0.###");
                lastScore = score;
            }
        }

        /// <summary>
        /// Raises rank by 0.01 each rankupWait seconds and by 0.01 each rankupScore points; each
        /// source can add at most one step per frame, and the remainder carries over. For example,
        /// at difficulty 2 (wait 5 s) time alone adds 0.12 per minute. A gain of 60000 with
        /// rankupScore 25000 adds 0.01 and carries 35000, which is only spent on a later frame
        /// where the score changes again.
        /// </summary>
        private void CheckRank ()
        {
            if (stage == 0 || gameover) {
                return;
            }
            miniRankTime += Time.deltaTime;
            if (miniRankTime > rankupWait) {
                rank += 0.01f;
                miniRankTime -= rankupWait;
            }

            // Score-based growth is checked only on frames where the score changed, which depends
            // on CheckScore not yet having updated lastScore.
            if (lastScore != score) {
                miniRank += score - lastScore;
                if (miniRank > rankupScore) {
                    rank += 0.01f;
                    miniRank -= rankupScore;
                }
            }
            // Rank is floored to minRank after both increments.
            if (rank < minRank) {
                rank = minRank;
            }

            // The text updates only when the hundredths digit changes; the value is truncated, so
            // 1.237 is shown as "1.23".
            if ((int)(rank * 100) != lastRankX100) {
                lastRankX100 = (int)(rank * 100);
                rankText.text = (lastRankX100 / 100f).ToString ("N2");
            }
            // Rank drives the Chronos "Root" clock, so at rank 1.5 every object on that clock runs
            // at 1.5x speed.
            Timekeeper.instance.Clock ("Root").localTimeScale = rank;
            // Flashes the text blue when the integer part of rank rises and red when it falls,
            // then fades it to white at 2 * deltaTime per frame.
            if (Mathf.FloorToInt (rank) != lastRankInt) {
                if (Mathf.FloorToInt (rank) > lastRankInt) {
                    rankText.color = blue32;
                } else {
                    rankText.color = red32;
                }
            }
            lastRankInt = Mathf.FloorToInt (rank);
            if (rankText.color != Color.white) {
                rankText.color = Color32.Lerp (rankText.color, white32, Time.deltaTime * 2);
            }
            // Tracks the highest rank of the run.
            if (rank > highRank) {
                highRank = rank;
            }
        }

        public void OnMainMenu ()
        {
            playerGo.SetActive (false);
        }

        /// <summary>
        /// Sets per-difficulty rank rates and starting items, where 0 is easiest with slow rank
        /// growth and 1000 items, and 3 is fastest with 200 items. A value outside 0 to 3 keeps the
        /// earlier rates and item count. It then applies quality settings, shows the in-game UI and
        /// loads the first stage scene.
        /// </summary>
        public void NewGame (int dif)
        {
            difficulty = dif;

            switch (dif) {
            case 0:
                rankupScore = 100000;
                rankupWait = 20f;
                item = 1000;
                break;
            case 1:
                rankupWait = 10f;
                rankupScore = 50000;
                item = 800;
                break;
            case 2:
                rankupWait = 5f;
                rankupScore = 25000;
                item = 400;
                break;
            case 3:
                rankupWait = 1f;
                rankupScore = 10000;
                item = 200;
                break;
            }

            // Quality 0 clears to a flat colour; below 2 uses vertex-lit rendering; above 2 turns
            // on post-processing. Quality 2 gets neither vertex lighting nor post-processing.
            if (quality == 0) {
                camGo.GetComponent<Camera> ().clearFlags = CameraClearFlags.Color;
            }
            if (quality < 2) {
                camGo.GetComponent<Camera> ().renderingPath = RenderingPath.VertexLit;
            }
            if (quality > 2) {
                processLayer.enabled = true;
                processVolume.enabled = true;
            }
            for (int i = 0; i < inGameUI.Length; i++) {
                inGameUI [i].SetActive (true);
            }
            // Started before the scene load; the coroutine keeps running because this object is
            // kept across loads.
            StartCoroutine (FadeIn ());
            highScoreTextParent.SetActive (false);
            DisplayStageText (1);
            SceneManager.LoadScene (firstStage.ToString ());
        }

        /// <summary>
        /// Shows the fade panel for one second of scaled time.
        /// </summary>
        public IEnumerator FadeIn ()
        {
            fadePanel.SetActive (true);
            yield return new WaitForSeconds (1f);
            fadePanel.SetActive (false);
        }

        /// <summary>
        /// Loads the array, falling back to the current one if nothing is saved, then writes one
        /// text per highScoreText entry. The loaded array needs at least that many entries.
        /// </summary>
        public void LoadSave ()
        {
            highScore = ES3.Load<long[]> ("HighScore", highScore);
            for (int i = 0; i < highScoreText.Length; i++) {
                highScoreText [i].text = highScore [i].ToString ("N0");
            }
        }

        /// <summary>
        /// Saves only when the score beats the stored record for the current difficulty, and sets
        /// high so the game-over and clear screens show the record.
        /// </summary>
        public void DoSave ()
        {
            if (highScore [difficulty] < score) {
                highScore [difficulty] = score;
                ES3.Save<long[]> ("HighScore", highScore);
                high = true;
            }
        }

        public void GameClear ()
        {
            StartCoroutine (GameClearCoroutine ());
        }

        /// <summary>
        /// Waits one frame before returning to the menu.
        /// </summary>
        private IEnumerator GameClearCoroutine ()
        {
            yield return null;
            GoMainMenu ();
        }

        public void GameExit ()
        {
            Application.Quit ();
        }

        /// <summary>
        /// Loads scene "0" directly, without destroying this object or setting goMainMenu.
        /// </summary>
        public void BackMainMenu ()
        {
            SceneManager.LoadScene ("0");
        }

        /// <summary>
        /// Toggles pause: a second call while the pause panel is open releases it instead. Pausing
        /// stops time, pauses the current track, frees the cursor and fills in the high score and
        /// difficulty label for this run.
        /// </summary>
        public void Pause ()
        {
            // There is nothing to pause while no stage is running.
            if (stage <= 0) {
                return;
            }
            if (pauseUI.gameObject.activeSelf) {
                Pause_Release ();
                return;
            }
            isPause = true;
            pauseManager.OpenPanel (pauseUI.GetComponent<Animator> ());
            Time.timeScale = 0;
            if (nowBGM < bgm.Length) {
                bgm [nowBGM].Pause ();
            }
            MouseSetActive (true);
            // The high score shown is the one for the current difficulty.
            pauseHighscoreText.text = highScore [difficulty].ToString ("N0");
            switch (difficulty) {
            case 0:
                pauseDif.text = "EASY";
                break;
            case 1:
                pauseDif.text = "NORMAL";
                break;
            case 2:
                pauseDif.text = "HARD";
                break;
            case 3:
                pauseDif.text = "LUNATIC";
                break;
            }
        }

        /// <summary>
        /// Restores normal time, sets the physics step to 0.0167 s (about 60 steps per second,
        /// which the 60-sample window assumes), resumes the track, closes the panel and locks the
        /// cursor.
        /// </summary>
        public void Pause_Release ()
        {
            isPause = false;
            Time.timeScale = 1;
            // Sets the physics step back to 0.0167 s each time pause is released.
            Time.fixedDeltaTime = 0.0167f;
            if (nowBGM < bgm.Length) {
                bgm [nowBGM].UnPause ();
            }
            pauseManager.CloseCurrent ();
            MouseSetActive (false);
        }

        /// <summary>
        /// UI raycasting is enabled only while the cursor is visible, so menu clicks work in pause
        /// and are ignored during play.
        /// </summary>
        public void MouseSetActive (bool value)
        {
            if (value) {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                graphicRaycaster.enabled = true;
            } else {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                graphicRaycaster.enabled = false;
            }
        }

        /// <summary>
        /// The goMainMenu flag makes this run only once per object, however many times it is
        /// called.
        /// </summary>
        public void GoMainMenu ()
        {
            if (goMainMenu) {
                return;
            }
            StartCoroutine (GoMainMenuCoroutine ());
        }

        /// <summary>
        /// Goes through the "Screen" scene for one frame, then destroys this object and loads scene
        /// "0"; goMainMenu is never cleared because the object is destroyed.
        /// </summary>
        private IEnumerator GoMainMenuCoroutine ()
        {
            goMainMenu = true;
            SpawnUISound1 ();
            SceneManager.LoadScene ("Screen");
            yield return null;
            // The object is destroyed before scene "0" is loaded.
            Destroy (gameObject);
            SceneManager.LoadScene ("0");
        }

        public void OnGame ()
        {
            playerGo.SetActive (true);
        }

        /// <summary>
        /// After waiting in scaled time, shows the next stage number, clears all particles and
        /// passes through the "Screen" scene for one frame before loading the scene named by
        /// sc.nextStage.
        /// </summary>
        public IEnumerator GoNextStage (float wait)
        {
            yield return new WaitForSeconds (wait);
            DisplayStageText (sc.nextStage);
            ParticleManager.manager.ClearAllParticle ();
            // Loading "Screen" first and waiting a frame puts the stage change through that scene.
            SceneManager.LoadScene ("Screen");
            yield return null;
            SceneManager.LoadScene (sc.nextStage.ToString ());
        }

        /// <summary>
        /// Saves first, so high is set before the message is chosen, then stops the music and shows
        /// the game-over UI after a slow-motion pause. It waits 14 s on a new record or 9 s
        /// otherwise; holding Pause skips the wait. It then clears the enemy and bullet pools,
        /// destroys itself and loads scene "0".
        /// </summary>
        public IEnumerator GameOver ()
        {
            // DoSave must run before high is read below.
            DoSave ();
            gameover = true;
            for (int i = 0; i < bgm.Length; i++) {
                bgm [i].gameObject.SetActive (false);
            }
            weaponSelector.gameObject.SetActive (false);
            // WaitForSeconds uses scaled time, so 0.5 game seconds at a scale of 0.3 last about
            // 1.67 real seconds.
            Time.timeScale = 0.3f;
            yield return wfs05;
            Time.timeScale = 1;
            gameoverUI.SetActive (true);

            // Both waits poll the Pause button every frame.
            if (high) {
                newRecordText.SetActive (true);
                float value = Time.time + 14f;
                while (value > Time.time) {
                    if (Input.GetButton ("Pause")) {
                        break;
                    }
                    yield return null;
                }
            } else {
                gameoverText.SetActive (true);
                float value = Time.time + 9f;
                while (value > Time.time) {
                    if (Input.GetButton ("Pause")) {
                        break;
                    }
                    yield return null;
                }
            }
            // The pools are cleared one frame after "Screen" loads, just before this object is
            // destroyed.
            SceneManager.LoadScene ("Screen");
            yield return null;
            PoolManager.Pools ["Enemy"].DespawnAll ();
            PoolManager.Pools ["Bullet"].DespawnAll ();
            Destroy (gameObject);
            SceneManager.LoadScene ("0");
        }

        /// <summary>
        /// Adds the items, plays the pickup sound and awards a flat 100 points through GetScore.
        /// </summary>
        public void GetItem (int count, Vector3 pos)
        {
            item += (uint)count;
            soundPool.Spawn (itemSound, pos, Quaternion.identity);
            GetScore (pos, 100, 1);
        }

        /// <summary>
        /// Emits count item particles from system 7. It first limits z to 36. For a raised position
        /// it moves the point to where the camera ray through it meets the y = 0 plane, so the item
        /// appears where the object looked on screen. If the ray misses the plane, it just sets y
        /// to 0.
        /// </summary>
        public void SpawnItem (int count, Vector3 pos)
        {
            // Positions beyond z = 36 are pulled back to 36.
            if (pos.z > 36) {
                pos.z = 36;
            }
            // Positions already at y = 0 skip the projection.
            if (!Mathf.Approximately (pos.y, 0)) {
                ray.origin = camTr.position;
                ray.direction = (pos - ray.origin);
                // enter is the distance along the ray to the plane, and GetPoint turns it into the
                // hit position.
                if (plane.Raycast (ray, out enter)) {
                    pos = ray.GetPoint (enter);
                } else {
                    // A ray parallel to the plane or pointing away from it does not hit, so the
                    // point is flattened instead.
                    pos.y = 0;
                }
            }
            // System 7 holds the normal items; SpawnItemHoming uses system 26.
            ParticleManager.manager.Emit (7, count, pos);
        }

        public void SpawnItemHoming (int count, Vector3 pos)
        {
            ParticleManager.manager.Emit (26, count, pos);
        }

        /// <summary>
        /// Optionally faces the player, then turns so the spread is centred on that direction
        /// before ShotGun2D fires count bullets over arc degrees on system 8. With lookAt false,
        /// the gun's current rotation is used unchanged.
        /// </summary>
        public void ShotGun_Green (Transform gun, int count, float arc, bool lookAt)
        {
            if (lookAt) {
                gun.LookAt (playerTr.localPosition);
                // Rotates by -90 + arc / 2, so an arc of 60 turns the gun by -60 degrees.
                gun.Rotate (Vector3.up, -90 + (arc / 2));
            }
            ParticleManager.manager.ShotGun2D (8, count, arc, gun);
            soundPool.Spawn (plasmaSound1, gun.position, Quaternion.identity);
        }

        /// <summary>
        /// Same spread as ShotGun_Green, but on system 16; the offset rotation is applied even when
        /// lookAt is false.
        /// </summary>
        public void ShotGun_Green_Boss (Transform gun, int count, float arc, bool lookAt)
        {
            if (lookAt) {
                gun.LookAt (playerTr);
            }
            // The offset is applied every call, so a gun that is not re-aimed keeps turning with
            // each shot.
            gun.Rotate (Vector3.up, -90 + (arc / 2));
            ParticleManager.manager.ShotGun2D (16, count, arc, gun);
            soundPool.Spawn (plasmaSound1, gun.position, Quaternion.identity);
        }

        /// <summary>
        /// Fires count red bullets with speeds stepped up from speedMin, re-aiming each one at
        /// where the player is predicted to be for its own speed. The last bullet stops short of
        /// speedMax, so count 4 over 2 to 6 gives speeds 2, 3, 4 and 5. The sound plays once per
        /// call.
        /// </summary>
        public void ShotGun_Red (Transform gun, int count, float speedMin, float speedMax)
        {
            for (int i = 0; i < count; i++) {
                // i / count never reaches 1, so speedMax itself is never used.
                shotGunRedSpeed = Mathf.Lerp (speedMin, speedMax, (float)i / (float)count);
                // Each bullet gets its own aim, because slower bullets need more lead.
                gun.LookAt (PlayerMovementPrediction (gun.position, shotGunRedSpeed));
                ParticleManager.manager.Emit_OneShot (5, gun, shotGunRedSpeed, 0.3f, 5f);
            }
            VulcanSound1 (gun.position);
        }

        /// <summary>
        /// Aims once for the whole burst. At difficulty 2 and above it leads the player using the
        /// speed halfway between speedMin and speedMax; below that it aims straight at the player.
        /// </summary>
        public void ShotGun_Red_Simple (Transform gun, int count, float speedMin, float speedMax)
        {
            // Leading the target is only used from difficulty 2 upward.
            if (difficulty >= 2) {
                gun.LookAt (this.PlayerMovementPrediction (gun.position, Mathf.Lerp (speedMin, speedMax, 0.5f)));
            } else {
                gun.LookAt (playerTr.localPosition);
            }
            for (int i = 0; i < count; i++) {
                shotGunRedSpeed = Mathf.Lerp (speedMin, speedMax, (float)i / (float)count);
                ParticleManager.manager.Emit_OneShot (5, gun, shotGunRedSpeed, 0.3f, 5f);
            }
            VulcanSound1 (gun.position);
        }

        /// <summary>
        /// One red bullet, leading the player from difficulty 2 and aimed straight below it, with
        /// its size scaled by redSize.
        /// </summary>
        public void RedShot (Transform gun, float speed)
        {
            if (difficulty >= 2) {
                gun.LookAt (PlayerMovementPrediction (gun.position, speed));
            } else {
                gun.LookAt (playerTr.localPosition);
            }
            ParticleManager.manager.Emit_OneShot (5, gun, speed, 0.3f * redSize, 5f);
            VulcanSound1 (gun.position);
        }

        /// <summary>
        /// Fires along the gun's current facing with a chosen lifetime, without aiming.
        /// </summary>
        public void RedShotNoAim (Transform gun, float speed, float lifeTime)
        {
            ParticleManager.manager.Emit_OneShot (5, gun, speed, 0.3f, lifeTime);
            VulcanSound1 (gun.position);
        }

        /// <summary>
        /// Aims straight at the player, then passes the pattern to Emit_MultiWay on system 5, with
        /// size scaled by redSize.
        /// </summary>
        public void RedAnyWayShot (Transform gun, float speed, float arc, int rows, int cols)
        {
            gun.LookAt (playerTr.localPosition);
            ParticleManager.manager.Emit_MultiWay (5, gun, speed, 0.1f, 0.25f * redSize, 1, arc, 20f, rows, cols);
            VulcanSound1 (gun.position);
        }

        /// <summary>
        /// Always leads the player, at any difficulty, and fires one blue bullet with a 10-second
        /// lifetime, its size scaled by blueSize.
        /// </summary>
        public void BlueShot (Transform gun, float speed)
        {
            gun.LookAt (PlayerMovementPrediction (gun.position, speed));
            ParticleManager.manager.Emit_OneShot (2, gun, speed, 1 * blueSize, 10f);
            LaserShotSound1 (gun.position);
        }

        /// <summary>
        /// Spawns the laser prefab from the bullet pool along the gun's facing; the overload below
        /// first turns the gun to face targetPos.
        /// </summary>
        public void LaserAttack (Transform gun)
        {
            bulletPool.Spawn (laser1, gun.position, gun.rotation);
        }

        public void LaserAttack (Transform gun, Vector3 targetPos)
        {
            gun.LookAt (targetPos);
            bulletPool.Spawn (laser1, gun.position, gun.rotation);
        }

        public void CameraShake ()
        {

        }

        public void CameraShake (float time, float periodTime, float amt)
        {
        }

        /// <summary>
        /// Linear search over the asteroids spawned from the enemy pool for the one with the
        /// smallest squared distance to t; returns null when there are none.
        /// </summary>
        public Transform GetClosestAsteroid (Transform t)
        {
            targets.Clear ();
            targets = enemyPool.GetPrefabPool (asteroid).spawned;

            bestTarget = null;
            closestDistanceSqr = Mathf.Infinity;
            currentPosition = t.localPosition;
            // Squared distances keep the same order as real distances without taking a square
            // root.
            for (int i = 0; i < targets.Count; i++) {
                directionToTarget = targets [i].position - currentPosition;
                dSqrToTarget = directionToTarget.sqrMagnitude;
                if (dSqrToTarget < closestDistanceSqr) {
                    closestDistanceSqr = dSqrToTarget;
                    bestTarget = targets [i];
                }
            }
            targets.Clear ();
            return bestTarget;
        }

        public void GoesSetActive (GameObject[] goes, bool active)
        {
            for (int i = 0; i < goes.GetLength (0); i++) {
                goes [i].SetActive (active);
            }
        }

        /// <summary>
        /// Adds the points and spawns popup 2 under the canvas, then sets its text through the
        /// ScorePopupEvent handler on that object.
        /// </summary>
        public void GetScore (Vector3 pos, uint sco, int popupColor)
        {
            score += sco;
            // The popup is parented to the canvas.
            popupGo = uiPool.Spawn (scorePopup [2], pos, Quaternion.identity, canvas).gameObject;
            // ExecuteEvents reaches the popup's ScorePopupEvent handler and passes it the points
            // to show.
            ExecuteEvents.Execute<ScorePopupEvent> (popupGo.gameObject, null, (x, y) => x.SetText (sco));
        }

        /// <summary>
        /// Shows a named bonus with its points for two seconds (Update hides it), adds the points
        /// to the score and plays the bonus sound.
        /// </summary>
        public void GetBonus (string bonusName, uint sco)
        {
            bonusUI.gameObject.SetActive (true);
            bonusUI.text = bonusName;
            bonusUI_scoreText.text = sco.ToString ("N0");
            score += sco;
            bonusTime = Time.time + 2;
            soundPool.Spawn (bonusSound, Vector3.zero, Quaternion.identity);
        }

        /// <summary>
        /// Shows a coloured caution message for two seconds; Update hides it.
        /// </summary>
        public void CautionText (string cautionName, Color32 color)
        {
            cautionUI.gameObject.SetActive (true);
            cautionUI.text = cautionName;
            cautionUI.color = color;
            cautionTime = Time.time + 2;
        }

        /// <summary>
        /// Reuses the bonus display for the stage banner; stage 3 shows "3 / 10" for two seconds.
        /// </summary>
        public void DisplayStageText (int stage)
        {
            bonusUI.gameObject.SetActive (true);
            bonusUI.text = "STAGE";
            bonusUI_scoreText.text = stage + " / 10";
            bonusTime = Time.time + 2;
        }

        /// <summary>
        /// Stays up for ten seconds and adds "High Score!!" only if DoSave set high.
        /// </summary>
        public void DisplayClearText ()
        {
            bonusUI.gameObject.SetActive (true);
            bonusUI.text = "Game Clear";
            if (high) {
                bonusUI_scoreText.text = "High Score!!";
            } else {
                bonusUI_scoreText.text = "";
            }
            bonusTime = Time.time + 10;
        }

        /// <summary>
        /// Scores a kill with a multiplier that is the larger of a distance rate and a combo rate,
        /// and picks a homing item when the kill was very close. For example, a kill 5 units away
        /// (squared 25, rate 8) on combo 3 (rate 2) scores sco * 8 and uses popup and sound 8.
        /// </summary>
        public void MegaRate (Vector3 pos, uint sco, float dis, int itemCount)
        {
            // The combo lapses if more than 0.5 / rank seconds have passed since the last kill:
            // 0.5 s at rank 1, 0.25 s at rank 2.
            if (lastDestroyTime + (0.5f / rank) < Time.time) {
                destroyCombo = 0;
            }
            // The combo is capped at 16.
            if (destroyCombo < 16) {
                destroyCombo++;
            }
            lastDestroyTime = Time.time;

            // Rounds the combo down to a power of two: 1 gives 1, 2 to 3 give 2, 4 to 7 give 4, 8
            // to 15 give 8. At 16 no branch matches, so it stays 16.
            comboRate = destroyCombo;
            for (int i = 1; i < 16; i *= 2) {
                if (destroyCombo < i * 2) {
                    comboRate = i;
                    break;
                }
            }
            // dis is subtracted from the squared distance, in squared units. Below 9, a homing
            // item is spawned instead of a normal one.
            destroySqrDistance = (pos - playerTr.localPosition).sqrMagnitude - dis;
            if (destroySqrDistance < megaRateDis [0]) {
                SpawnItemHoming (itemCount, pos);
            } else {
                SpawnItem (itemCount, pos);
            }
            // Takes the first limit the distance falls under; the last limit is int.MaxValue, so a
            // rate is always found.
            for (int i = 0; i < megaRateDis.Length; i++) {
                if (destroySqrDistance < megaRateDis [i]) {
                    nowRate = scoreRateDis [i];
                    break;
                }
            }
            // The result is always one of 1, 2, 4, 8 or 16, which indexes scorePopup and
            // megaSound.
            nowRate = Mathf.Max (nowRate, (int)comboRate);
            score += sco * nowRate;
            // Popup and sound are indexed by the chosen multiplier.
            popupGo = uiPool.Spawn (scorePopup [nowRate], pos, Quaternion.identity).gameObject;
            ExecuteEvents.Execute<ScorePopupEvent> (popupGo.gameObject, null, (x, y) => x.SetText (sco * nowRate));
            // A multiplier with no sound prefab plays nothing.
            if (megaSound [nowRate]) {
                soundPool.Spawn (megaSound [nowRate], pos, Quaternion.identity);
            }

        }

        /// <summary>
        /// Uses the same close-kill item rule as MegaRate, but awards plain points with no
        /// multiplier or combo.
        /// </summary>
        public void EnemyDestroyed (Vector3 pos, uint sco, float dis, int itemCount)
        {
            destroySqrDistance = (pos - playerTr.localPosition).sqrMagnitude - dis;
            if (destroySqrDistance < megaRateDis [0]) {
                SpawnItemHoming (itemCount, pos);
            } else {
                SpawnItem (itemCount, pos);
            }
            GetScore (pos, sco, 1);
        }

        /// <summary>
        /// Grazing does not feed the gauge while the barrier is up.
        /// </summary>
        public void Graze (float value)
        {
            if (barrier.barrierTr.gameObject.activeSelf) {
                return;
            }
            rc.Graze (value);
        }

        /// <summary>
        /// Crossfades music: the chosen track plays at once at its set volume, and every other
        /// track loses 1 volume per second until it reaches zero, then is turned off. A volume of
        /// 0.7 fades out in about 0.7 s. After game over, every track is turned off.
        /// </summary>
        private void CheckBGM ()
        {
            // Larger indexes are reduced to bgm.Length, which means no track is chosen and every
            // track fades.
            if (nowBGM > bgm.Length) {
                nowBGM = bgm.Length;
            }
            for (int i = 0; i < bgm.Length; i++) {
                if (gameover) {
                    bgm [i].gameObject.SetActive (false);
                    continue;
                }

                if (nowBGM == i) {
                    bgm [i].gameObject.SetActive (true);
                    bgm [i].volume = bgmVolume [i];
                } else {
                    // A track is turned off only on the frame after its volume reaches zero.
                    if (bgm [i].volume > 0) {
                        bgm [i].volume -= Time.deltaTime;
                    } else {
                        bgm [i].gameObject.SetActive (false);
                    }
                }
            }
        }

        /// <summary>
        /// This overload adds power straight to player health and emits particles from system 28
        /// with a hit sound; unlike GrazeSound, it plays the sound on every call.
        /// </summary>
        public void Graze (float power, Vector3 pos, int emit)
        {
            playerHealth.health += power;
            ParticleManager.manager.Emit (28, emit, pos);
            soundPool.Spawn (metalHitSound3D, pos, Quaternion.identity);
        }

        /// <summary>
        /// Heals over one second by the amount set for the difficulty, then trims any overshoot so
        /// health ends at no more than the starting health plus that amount, capped at 100. For
        /// example, at difficulty 1 with 70 health the cap is 100. Difficulty 3 returns at once;
        /// any value outside 0 to 3 uses whatever heal held from an earlier call.
        /// </summary>
        public IEnumerator StageClearHeal ()
        {
            switch (difficulty) {
            case 0:
                heal = 100;
                break;
            case 1:
                heal = 50;
                break;
            case 2:
                heal = 30;
                break;
            case 3:
                // The hardest difficulty gets no heal between stages.
                yield break;
            }
            // The end value is worked out before healing starts, so frame-time rounding cannot
            // leave health above it.
            float finishHealth = Mathf.Clamp (playerHealth.health + heal, 0, 100);
            float value = Time.time + 1;
            // Heal * deltaTime each frame adds up to about heal over the one-second loop.
            while (value > Time.time) {
                playerHealth.Heal (Time.deltaTime * heal, false);
                yield return null;
            }
            // Per-frame steps can overshoot, so health is trimmed back here.
            if (playerHealth.health > finishHealth) {
                playerHealth.health = finishHealth;
            }
        }

        public void SpawnUISound1 ()
        {
            soundPool.Spawn (uiSound1);
        }

        public void SpawnUISound2 ()
        {
            soundPool.Spawn (uiSound2);
        }

        public void SpawnUISound3 ()
        {
            soundPool.Spawn (uiSound3);
        }

        /// <summary>
        /// Limits the barrier sound to one play every 0.1 seconds.
        /// </summary>
        public void BarrierSound ()
        {
            if (Time.time > nextBarrierTime) {
                soundPool.Spawn (barrierSound);
                nextBarrierTime = Time.time + 0.1f;
            }
        }

        /// <summary>
        /// Spends items when there are enough. Otherwise it plays the error sound and flashes the
        /// count red (CheckItem fades it back) and returns false. A use of 0 always succeeds.
        /// </summary>
        public bool UseItem (uint use)
        {
            if (use <= item) {
                item -= use;
                return true;
            }
            soundPool.Spawn (uiSound2, Vector3.zero, Quaternion.identity);
            itemText.color = red32;
            return false;
        }

        /// <summary>
        /// Items are checked first but only spent after the gauge spend succeeds. A gauge failure
        /// returns false without the sound or the red flash.
        /// </summary>
        public bool UseItemAndGauge (uint use, float gauge)
        {
            if (use <= item) {
                // The order keeps items from being spent when the gauge refuses.
                if (rc.UseGauge (gauge)) {
                    item -= use;
                    return true;
                }
                return false;
            }
            soundPool.Spawn (uiSound2, Vector3.zero, Quaternion.identity);
            itemText.color = red32;
            return false;
        }

        /// <summary>
        /// A weapon fires if it is bound to either button; these helpers read button-down, held and
        /// button-up through the same two bindings.
        /// </summary>
        public bool CheckFireDown (int weaponNum)
        {
            if (nowFire1 == weaponNum && Input.GetButtonDown ("Fire1")) {
                return true;
            }
            if (nowFire2 == weaponNum && Input.GetButtonDown ("Fire2")) {
                return true;
            }
            return false;
        }

        public bool CheckFire (int weaponNum)
        {
            if (nowFire1 == weaponNum && Input.GetButton ("Fire1")) {
                return true;
            }
            if (nowFire2 == weaponNum && Input.GetButton ("Fire2")) {
                return true;
            }
            return false;
        }

        public bool CheckFireUp (int weaponNum)
        {
            if (nowFire1 == weaponNum && Input.GetButtonUp ("Fire1")) {
                return true;
            }
            if (nowFire2 == weaponNum && Input.GetButtonUp ("Fire2")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when both buttons are bound to the same weapon; isDoubleFire also needs both
        /// buttons held at once.
        /// </summary>
        public bool isDoubleWeapon ()
        {
            return nowFire1 == nowFire2;
        }

        public bool isDoubleFire ()
        {
            if (!isDoubleWeapon ()) {
                return false;
            }
            return Input.GetButton ("Fire1") && Input.GetButton ("Fire2");
        }

        public bool UseGauge (float use)
        {
            return rc.UseGauge (use);
        }

        /// <summary>
        /// Picks each component between the two vectors' components; the result is written to
        /// hogeVec and returned as a copy.
        /// </summary>
        public Vector3 RandomVector (Vector3 vec1, Vector3 vec2)
        {
            hogeVec.Set (Random.Range (vec1.x, vec2.x), Random.Range (vec1.y, vec2.y), Random.Range (vec1.z, vec2.z));
            return hogeVec;
        }

        public Vector3 RandomVector2D (Vector3 vec1, Vector3 vec2)
        {
            hogeVec.Set (Random.Range (vec1.x, vec2.x), 0, Random.Range (vec1.z, vec2.z));
            return hogeVec;
        }

        public Vector3 RandomVector (float minX, float maxX, float minZ, float maxZ)
        {
            hogeVec.Set (Random.Range (minX, maxX), 0, Random.Range (minZ, maxZ));
            return hogeVec;
        }

        /// <summary>
        /// Picks each component between the negative and the positive of the given vector, centred
        /// on zero.
        /// </summary>
        public Vector3 RandomVector (
          Vector3 vec)
        {
            hogeVec.Set (Random.Range (-vec.x, vec.x), Random.Range (-vec.y, vec.y), Random.Range (-vec.z, vec.z));
            return hogeVec;
        }

        /// <summary>
        /// Turns seconds into a table index in hundredths, rounding down and capping at 9.99 s. For
        /// example, 0.257 gives index 25 (0.25 s), and 12 gives index 999.
        /// </summary>
        public WaitForSeconds WaitSeond (float wait)
        {
            // Scaling by 100 turns seconds into the table's hundredths.
            wait *= 100;
            if (wait >= wfs.Length) {
                wait = wfs.Length - 1;
            }
            return wfs [Mathf.FloorToInt (wait)];
        }

        /// <summary>
        /// Same as WaitSeond but divided by rank, so a 1-second wait at rank 2 becomes index 50, or
        /// 0.5 s; the index is clamped to 0 to 999.
        /// </summary>
        public WaitForSeconds WaitSeondRank (float wait)
        {
            wait *= 100;
            wait /= rank;
            // The cast to int truncates before clamping, so 49.9 becomes 49.
            wait = Mathf.Clamp ((int)wait, 0, wfs.Length - 1);
            return wfs [(int)wait];
        }


        public WaitForSeconds RandomWaitCoroutine (float min, float max)
        {
            // A random wait between min and max seconds, in hundredths; 0.5 to 1 gives indexes 50
            // to 100.
            hogeFloat = Random.Range (min, max) * 100;
            // The index is capped at wfs.Length - 1 when the scaled value reaches wfs.Length.
            if (hogeFloat >= wfs.Length) {
                hogeFloat = wfs.Length - 1;
            }
            return wfs [(int)hogeFloat];
        }

        /// <summary>
        /// The random wait is shortened by rank in the same way as WaitSeondRank.
        /// </summary>
        public WaitForSeconds RandomWaitCoroutineRank (float min, float max)
        {
            hogeFloat = Random.Range (min, max) * 100;
            // Dividing by rank shortens waits as rank rises, matching the faster Root clock.
            hogeFloat /= rank;
            if (hogeFloat >= wfs.Length) {
                hogeFloat = wfs.Length - 1;
            }
            return wfs [(int)hogeFloat];
        }

        /// <summary>
        /// Leads a target. Travel time t is distance over bullet speed, and the newest t * 60
        /// samples (capped at 60) give a per-second velocity. The result is the player position
        /// plus that velocity times t, clamped to x and z in -6 to 6. For example, distance 6 at
        /// speed 4 gives t = 1.5, all 60 samples are used, and the lead is 1.5 s of that velocity.
        /// </summary>
        public Vector3 PlayerMovementPrediction (Vector3 firePos, float bulletSpeed)
        {
            // Travel time is also stored in requireTime for callers to read.
            hogeFloat = Vector3.Distance (playerTr.localPosition, firePos) / bulletSpeed;
            requireTime = hogeFloat;
            hogeVec = Vector3.zero;
            // 60 samples are treated as one second, so t = 0.5 uses the newest 30.
            hogeInt = (int)(hogeFloat * 60);
            hogeInt = Mathf.Clamp (hogeInt, 0, 60);
            for (int i = 60 - hogeInt; i < 60; i++) {
                hogeVec += pVecs [i];
            }
            // Multiplying the summed per-step displacement by 60 / n gives distance per second;
            // when n is 0, the lead stays zero and the target is the current position.
            if (hogeInt > 0) {
                hogeVec *= 60;
                hogeVec /= hogeInt;
            }
            // The velocity is extrapolated over the full t, even when the sample window was capped
            // at 60.
            hogeVec = playerTr.localPosition + (hogeVec * hogeFloat);
            // The target is kept within ±6 on x and z, so bullets are never aimed outside that
            // area.
            hogeVec.x = Mathf.Clamp (hogeVec.x, -6, 6);
            hogeVec.z = Mathf.Clamp (hogeVec.z, -6, 6);
            return hogeVec;
        }

        /// <summary>
        /// Same prediction as above, with the travel time given directly instead of worked out from
        /// distance and speed.
        /// </summary>
        public Vector3 PlayerMovementPrediction (float time)
        {
            hogeFloat = time;
            requireTime = time;
            hogeVec = Vector3.zero;
            hogeInt = (int)(hogeFloat * 60);
            hogeInt = Mathf.Clamp (hogeInt, 0, 60);
            for (int i = 60 - hogeInt; i < 60; i++) {
                hogeVec += pVecs [i];
            }
            if (hogeInt > 0) {
                hogeVec *= 60;
                hogeVec /= hogeInt;
            }
            hogeVec = playerTr.localPosition + (hogeVec * hogeFloat);
            hogeVec.x = Mathf.Clamp (hogeVec.x, -6, 6);
            hogeVec.z = Mathf.Clamp (hogeVec.z, -6, 6);
            return hogeVec;
        }

        /// <summary>
        /// Plays at most once per frame, comparing the frameCount cached in Update, so many guns
        /// firing on one frame make a single sound; LaserShotSound1, GrazeSound, ExplosionSound and
        /// ItemHitSound use the same throttle.
        /// </summary>
        public void VulcanSound1 (Vector3 pos)
        {
            if (lastVulcan1 == frameCount) {
                return;
            }
            soundPool.Spawn (vulcanSound1, pos, Quaternion.identity);
            lastVulcan1 = frameCount;
        }

        public void LaserShotSound1 (Vector3 pos)
        {
            if (lastLaserShot1 == frameCount) {
                return;
            }
            soundPool.Spawn (laserShotSound1, pos, Quaternion.identity);
            lastLaserShot1 = frameCount;
        }

        public void GrazeSound (Vector3 pos)
        {
            if (lastGraze == frameCount) {
                return;
            }
            soundPool.Spawn (metalHitSound3D, pos, Quaternion.identity);
            lastGraze = frameCount;
        }

        public void ExplosionSound (Vector3 pos)
        {
            if (lastExplosionSound == frameCount) {
                return;
            }
            soundPool.Spawn (explosionSound1, pos, Quaternion.identity);
            lastExplosionSound = frameCount;
        }

        public void ExplosionSound2 (Vector3 pos)
        {
            soundPool.Spawn (explosionSound2, pos, Quaternion.identity);
        }

        public void ExplosionSoundBig (Vector3 pos)
        {
            soundPool.Spawn (explosionSound3, pos, Quaternion.identity);
        }

        public void ItemHitSound (Vector3 pos)
        {
            if (lastItemHit == frameCount) {
                return;
            }
            soundPool.Spawn (itemHitSound, pos, Quaternion.identity);
            lastItemHit = frameCount;
        }

        public void DamageSound_Enemy (Vector3 pos)
        {
            soundPool.Spawn (enemyDamageSound, pos, Quaternion.identity);
        }

        /// <summary>
        /// In retro mode it does nothing. Otherwise it hides every backdrop object and shows the
        /// one at num.
        /// </summary>
        public void SelectSpaceObject (int num)
        {
            if (retro) {
                return;
            }
            for (int i = 0; i < spaceObject.Length; i++) {
                if (spaceObject [i].activeSelf) {
                    spaceObject [i].SetActive (false);
                }
            }
            if (!retro) {
                spaceObject [num].SetActive (true);
            } else {
                Camera.main.clearFlags = CameraClearFlags.Color;
                Camera.main.backgroundColor = Color.black;
            }
        }

        /// <summary>
        /// Converts to viewport coordinates, where 0 to 1 is the screen, and widens that range by
        /// extend on every side; extend 0.1 accepts -0.1 to 1.1 on both axes.
        /// </summary>
        public bool IsInView (Vector3 pos, float extend)
        {
            pos = Camera.main.WorldToViewportPoint (pos);
            if (pos.x < 0 - extend) {
                return false;
            }
            if (1 + extend < pos.x) {
                return false;
            }
            if (pos.y < 0 - extend) {
                return false;
            }
            if (1 + extend < pos.y) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps value / max onto the material list and clamps the index; with 10 materials, 35 of
        /// 100 gives index 3, and any value at or above max gives index 9.
        /// </summary>
        public int GetWireColorNum (float value, float max)
        {
            hogeInt = Mathf.FloorToInt (value / max * damageWireMat.Count);
            hogeInt = Mathf.Clamp (hogeInt, 0, damageWireMat.Count - 1);
            return hogeInt;
        }

        //0%～100%をうけとって何番目の色かを返す。10分割
        public int GetWireColorNum (float value)
        {
            // With 10 materials, 0.35 gives index 3, and 1.0 or more is clamped to 9.
            hogeInt = Mathf.FloorToInt (value * damageWireMat.Count);
            hogeInt = Mathf.Clamp (hogeInt, 0, damageWireMat.Count - 1);
            return hogeInt;
        }

        /// <summary>
        /// Delivers damage through the DamageMessage handler on the target object.
        /// </summary>
        public void SendDamage (GameObject go, float damage)
        {
            ExecuteEvents.Execute<DamageMessage> (go, null, (x, y) => x.Damage (damage));
        }

        /// <summary>
        /// Returns the particle system's damage power times the number of its collision events that
        /// hit receiveObject this step; for example, power 2 with 3 hits gives 6. It returns 0 when
        /// the object has no particle system known to ParticleManager.
        /// </summary>
        public float ReceiveParticleDamage (GameObject receiveObject, GameObject particleObject, List<ParticleCollisionEvent> collisionEvents)
        {
            hogeParticleSystem = ParticleManager.manager.GetParticleSystem (particleObject);
            if (!hogeParticleSystem) {
                return 0;
            }
            // The list is grown to the size the system needs, padded with default events, and is
            // never shrunk.
            safeLength = hogeParticleSystem.GetSafeCollisionEventSize ();
            if (collisionEvents.Count < safeLength) {
                collisionEvents.Clear ();
                for (int i = 0; i < safeLength; i++) {
                    collisionEvents.Add (pce);
                }
            }
            // Systems not listed in ParticleManager count with power 1.
            if (ParticleManager.manager.particleObject.Contains (particleObject)) {
                hogeInt = ParticleManager.manager.particleObject.IndexOf (particleObject);
                particlePower = ParticleManager.manager.GetPower (hogeInt);
            } else {
                particlePower = 1;
            }
            // The events are written into the caller's list, and the return value is how many
            // apply to receiveObject.
            hogeInt = hogeParticleSystem.GetCollisionEvents (receiveObject, collisionEvents);
            return particlePower * hogeInt;
        }
    }
}
