/*
 * Runs one stage's lifecycle on the shared gCon.inst controller. Awake either loads scene "0" when
 * no controller exists, or copies this stage's settings into it, sets physics gravity and starts
 * the intro coroutine chosen by stageType. LateUpdate redraws the score when it changes and eases
 * camera roll back to level. BossBattle waits for its spawner and all spawned bosses to go
 * inactive; StageClear then runs ClearCoroutine, which cleans up, flies the player off, and either
 * ends the game or opens the power-up menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace MyGame
{
    public class StageController : UnityEngine.MonoBehaviour
    {
        public enum StageType : int { Space, Fortress, Planet, }
        public byte nextStage = 1;
        /// <summary>
        /// Far edge of play, copied to gCon.inst on startup; mines, spawners and lasers appear at
        /// or beyond it, and departing players fly to it.
        /// </summary>
        public float zMax = 36.0f;
        public float zMin = -7.0f;
        public Vector3 gravity = Vector3.back;

        public int starRate = 5;

        /// <summary>
        /// Bosses of the current fight; BossBattle removes only the first entry and only once it is
        /// inactive, so bosses retire in list order, at most one per frame.
        /// </summary>
        [HideInInspector]
        public List<GameObject> bossSpawned = new List<GameObject>();

        public int stage;
        public int bgm;

        public bool alart;
        private long lastScore;
        public Transform demoObject;
        public GameObject level;

        /// <summary>
        /// The stage cannot start without a shared controller, so scene "0" is loaded instead and
        /// StartUp runs only when gCon.inst exists.
        /// </summary>
        private void Awake()
        {
            if (gCon.inst == null)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("0");
            }
            else
            {
                StartUp();
            }
        }

        /// <summary>
        /// Copies stage settings into gCon.inst, registers this instance as its sc, unpauses, then
        /// starts one intro coroutine matching stageType; a value outside the three cases starts
        /// none.
        /// </summary>
        void StartUp()
        {
            gCon.inst.stage = stage;
            gCon.inst.sc = this;
            Physics.gravity = gravity;
            gCon.inst.zMax = zMax;
            gCon.inst.zMin = zMin;
            gCon.inst.camTr.gameObject.SetActive(true);
            gCon.inst.nowBGM = bgm;
            gCon.inst.SetStar(starRate);
            gCon.inst.SelectSpaceObject(spaceNum);
            gCon.inst.weaponSelector.gameObject.SetActive(true);
            gCon.inst.Pause_Release();

            switch (stageType)
            {
                case StageType.Space:
                    StartCoroutine(DemoSpace());
                    break;
                case StageType.Planet:
                    StartCoroutine(DemoPlanet());
                    break;
                case StageType.Fortress:
                    StartCoroutine(DemoFortress());
                    break;
            }
        }

        private Vector3 pos;
        private Transform hogeTr;
        private GameObject hogeGo;
        private float hogeFloat;

        public bool finalStage;

        public int spaceNum;
        private Vector3 hogeVec;
        private RaycastHit hit;

        void LateUpdate()
        {
            if (!gCon.inst)
            {
                return;
            }
            //スコアを描画---------
            if (gCon.inst.score != lastScore)
            {
                // Text is rebuilt only when the score changed; the "#,0.###" format adds group
                // separators, so 1234567 shows as 1,234,567 under an English culture.
                gCon.inst.scoreUI.text = gCon.inst.score.ToString("#,0.###");
                lastScore = gCon.inst.score;
            }
            if (gCon.inst.camTr.localRotation != Quaternion.identity)
            {
                // Each frame moves the local rotation Time.deltaTime*2 of the way back to
                // identity, about 3% at 60 fps, so a roll decays smoothly; Unity's approximate
                // quaternion equality ends it once close.
                gCon.inst.camTr.localRotation = Quaternion.Lerp(gCon.inst.camTr.localRotation, Quaternion.identity, Time.deltaTime * 2f);
            }
        }

        public System.Collections.IEnumerator BossBattle(GameObject spawner, float clearWait)
        {
            // ボス戦
            while (spawner.activeSelf || bossSpawned.Count > 0)
            {
                // Only the head is checked, so an inactive boss behind an active one waits its
                // turn; the loop ends once the spawner is inactive and the list is empty.
                if (bossSpawned.Count > 0 && !bossSpawned[0].activeSelf)
                {
                    bossSpawned.RemoveAt(0);
                }
                yield return null;
            }

            StageClear(clearWait);
        }

        public StageType stageType;
        private float xAxis;
        private float yAxis;
        private Quaternion targetRot;
        private Vector3 laserPos;

        public System.Collections.IEnumerator Demo1()
        {
            // DOKill cancels earlier camera tweens so they do not fight the new DOMove, which goes
            // from an offset of (2,-2,2) around the origin-placed player to (0,5,-7) over two
            // seconds.
            Transform camTr = Camera.main.transform;
            camTr.DOKill();
            gCon.inst.playerGo.SetActive(true);
            float finish = Time.time + 1.0f;
            gCon.inst.playerTr.position = Vector3.zero;
            camTr.position = gCon.inst.playerTr.position + new Vector3(2.0f, -2.0f, 2.0f);
            camTr.DOMove(new Vector3(0.0f, 5.0f, -7.0f), 2.0f).SetEase(Ease.InOutSine);
            camTr.LookAt(Vector3.zero);
            while (Time.time < finish)
            {
                camTr.LookAt(Vector3.zero);
                yield return null;
            }
            yield return gCon.inst.wfs1;
        }

        public System.Collections.IEnumerator DemoSpace()
        {
            // clearPlayer starts at the player's current x at z -8 and eases to z -2 over one
            // second; the real player then takes its local position with rotation reset.
            gCon.inst.hogeVec.Set(gCon.inst.playerTr.localPosition.x, 0.0f, -8.0f);
            gCon.inst.clearPlayer.localPosition = gCon.inst.hogeVec;
            gCon.inst.clearPlayer.rotation = Quaternion.identity;
            gCon.inst.clearPlayer.gameObject.SetActive(true);
            gCon.inst.clearPlayer.DOMoveZ(-2.0f, 1.0f).SetEase(Ease.OutSine);
            yield return gCon.inst.wfs1;
            gCon.inst.clearPlayer.gameObject.SetActive(false);

            gCon.inst.playerGo.SetActive(true);
            gCon.inst.playerTr.localPosition = gCon.inst.clearPlayer.localPosition;
            gCon.inst.playerTr.localRotation = Quaternion.identity;
        }

        System.Collections.IEnumerator DemoPlanet()
        {
            yield return StartCoroutine(DemoSpace());

            demoObject.DOMoveZ(-50f, 60).SetEase(Ease.OutSine);
        }

        public System.Collections.IEnumerator DemoFortress()
        {
            // The fortress starts invisible at scale zero and 1000 units forward while the
            // playable level is hidden.
            demoObject.localScale = Vector3.zero;
            demoObject.position += Vector3.forward * 1000f;
            demoObject.gameObject.SetActive(true);
            level.SetActive(false);
            gCon.inst.playerGo.SetActive(true);
            StartCoroutine(Fortress_ExplosionEffect());
            yield return gCon.inst.WaitSeond(1f);
            demoObject.DOScale(5f, 5f);
            demoObject.DOMoveZ(100f, 5f);
            StartCoroutine(LaserAttack());
            yield return gCon.inst.WaitSeond(5f);
            StartCoroutine(ClearPlayerGone());
            yield return gCon.inst.WaitSeond(1f);
            // Ends the endless explosion and laser loops and any other coroutine started on this
            // component; the statements below still run because this call cannot interrupt the
            // current step.
            StopAllCoroutines();
            demoObject.gameObject.SetActive(false);
            level.SetActive(true);
            ParticleBulletSystem.ParticleManager.manager.ClearAllParticle();
            gCon.inst.bulletPool.DespawnAll();
            StartCoroutine(DemoSpace());
        }

        public System.Collections.IEnumerator LaserAttack()
        {
            while (true)
            {
                yield return gCon.inst.WaitSeondRank(0.3f);
                // Each WaitSeondRank(0.3f) interval spawns a laser at a random x between -10 and
                // 10, five units beyond zMax, facing -z.
                laserPos.Set(Random.Range(-10f, 10f), 0, zMax + 5);
                gCon.inst.bulletPool.Spawn(gCon.inst.laser1, laserPos, Quaternion.LookRotation(Vector3.back));
            }
        }

        public System.Collections.IEnumerator Fortress_ExplosionEffect()
        {
            while (true)
            {
                // Integer Random.Range excludes its max, so x is -50..49 and y is -50..-1; z is a
                // float between zMin and the fortress's current z.
                gCon.inst.hogeVec.Set(Random.Range(-50, 50), Random.Range(-50, 0), Random.Range(zMin, demoObject.transform.position.z));
                // Random.Range(0, 10) == 0 gives a 1-in-10 chance of the big sound and particle
                // set 1 instead of set 18.
                if (Random.Range(0, 10) == 0)
                {
                    gCon.inst.ExplosionSoundBig(gCon.inst.hogeVec);
                    ParticleBulletSystem.ParticleManager.manager.Emit(1, 1, gCon.inst.hogeVec);
                }
                else
                {
                    gCon.inst.ExplosionSound(gCon.inst.hogeVec);
                    ParticleBulletSystem.ParticleManager.manager.Emit(18, 1, gCon.inst.hogeVec);
                }

                yield return gCon.inst.WaitSeond(0.1f);
            }
        }

        System.Collections.IEnumerator ClearPlayerGone()
        {
            // Hides the real player and sends clearPlayer from its position linearly to zMax in
            // one second with a jet sound, then kills the tween and hides it.
            gCon.inst.playerGo.SetActive(false);
            gCon.inst.clearPlayer.localPosition = gCon.inst.playerTr.localPosition;
            gCon.inst.clearPlayer.rotation = Quaternion.identity;
            gCon.inst.clearPlayer.gameObject.SetActive(true);
            gCon.inst.clearPlayer.DOMoveZ(zMax, 1f).SetEase(Ease.Linear);
            gCon.inst.soundPool.Spawn(gCon.inst.jetSound, Vector3.zero, Quaternion.identity);
            yield return gCon.inst.WaitSeond(1f);
            gCon.inst.clearPlayer.DOKill();
            gCon.inst.clearPlayer.gameObject.SetActive(false);
        }

        #region ステージ終了

        public void StageClear(float clearWait)
        {
            if (gCon.inst.gameover)
            {
                return;
            }
            StartCoroutine(ClearCoroutine(clearWait));
        }

        private System.Collections.IEnumerator ClearCoroutine(float clearWait)
        {
            yield return new WaitForSeconds(clearWait);
            if (gCon.inst.gameover)
            {
                yield break;
            }


            //リザルトの表示
            if (finalStage)
            {
                gCon.inst.DoSave();
                if (gCon.inst.high)
                {
                    gCon.inst.nowBGM = 5;
                }
                else
                {
                    gCon.inst.nowBGM = 4;
                }
                gCon.inst.DisplayClearText();
            }

            yield return null;
            Camera.main.transform.DOKill();
            // Cleanup waits until particle systems 7 and 26 have no live particles, leaving early
            // if the game ends meanwhile.
            while (ParticleBulletSystem.ParticleManager.manager.particle[7].particleCount > 0 || ParticleBulletSystem.ParticleManager.manager.particle[26].particleCount > 0)
            {
                if (gCon.inst.gameover)
                {
                    yield break;
                }
                yield return null;
            }
            PathologicalGames.PoolManager.Pools["Enemy"].DespawnAll();
            PathologicalGames.PoolManager.Pools["Bullet"].DespawnAll();
            // Started on gCon.inst rather than here, so StopAllCoroutines on this component cannot
            // cut it short.
            gCon.inst.StartCoroutine(gCon.inst.StageClearHeal());
            //プレイヤー出発
            gCon.inst.playerGo.SetActive(false);
            gCon.inst.clearPlayer.localPosition = gCon.inst.playerTr.localPosition;
            gCon.inst.clearPlayer.rotation = Quaternion.identity;
            gCon.inst.clearPlayer.gameObject.SetActive(true);
            gCon.inst.clearPlayer.DOMoveZ(zMax, 1f).SetEase(Ease.Linear);
            gCon.inst.soundPool.Spawn(gCon.inst.jetSound, Vector3.zero, Quaternion.identity);
            yield return gCon.inst.WaitSeond(1f);
            if (stageType == StageType.Fortress)
            {
                StartCoroutine(ClearFortress());
            }

            if (finalStage)
            {
                // On the final stage the high flag lengthens the wait before GameClear from 3 to
                // 12 seconds; otherwise the power-up menu opens.
                if (gCon.inst.high)
                {
                    yield return new WaitForSeconds(12);
                }
                else
                {
                    yield return new WaitForSeconds(3f);
                }
                gCon.inst.GameClear();
            }
            else
            {
                gCon.inst.powerupMenu.Open();
                gCon.inst.clearPlayer.gameObject.SetActive(false);
            }
        }

        System.Collections.IEnumerator ClearFortress()
        {
            yield return null;
            level.SetActive(false);
            gCon.inst.effectPool.Spawn(gCon.inst.fortressExplosion, Vector3.forward * 10f, Quaternion.identity);
        }
        #endregion

        #region ステージ内パターン
        //ステージ内に出現する地雷
        public void Mine_Forward(enemyColor ec)
        {
            // Integer Random.Range makes x -5..4; the color picks mine prefab 0, 1 or 2.
            pos.x = Random.Range(-5, 5);
            pos.y = 0;
            pos.z = zMax;
            switch (ec)
            {
                case enemyColor.Blue:
                    hogeGo = gCon.inst.enemyPool.Spawn(gCon.inst.mine[0], pos, Quaternion.identity).gameObject;
                    break;
                case enemyColor.Red:
                    hogeGo = gCon.inst.enemyPool.Spawn(gCon.inst.mine[1], pos, Quaternion.identity).gameObject;
                    break;
                case enemyColor.Gray:
                    hogeGo = gCon.inst.enemyPool.Spawn(gCon.inst.mine[2], pos, Quaternion.identity).gameObject;
                    break;
                default:
                    break;
            }

            // pos is reused as SetVelocity's second argument; each integer component is -1 or 0
            // because the max is exclusive.
            pos.x = Random.Range(-1, 1);
            pos.y = Random.Range(-1, 1);
            pos.z = Random.Range(-1, 1);
            //速度をセット
            ExecuteEvents.Execute<PRecieveMessage>(hogeGo, null, (recieveTarget, y) =>
            {
                recieveTarget.SetVelocity(Vector3.back, pos);
            });
        }

        //型2の小型雑魚スポナー
        public void SmallSpawner()
        {
            // Spawns at x -10..9 on the zMax edge, facing -z.
            pos.x = Random.Range(-10, 10);
            pos.y = 0;
            pos.z = zMax;
            gCon.inst.enemyPool.Spawn(gCon.inst.smallSpawner[0], pos, Quaternion.LookRotation(Vector3.back));
        }
        #endregion

        private List<Vector3> hogeList = new List<Vector3>();
    }
}
