/*
 * Boss movement and attack routines, run as coroutines that other code starts, plus one-shot
 * rotation and move tweens. Awake must run first because it allocates the path array that
 * Start_Blue fills. Attack1_Blue starts HomingMove to follow the player while it drops 50 pooled
 * mines from gun1. Attack2_Blue dashes to a random point and fires Shot1_Blue at the player. The
 * fields hogeVec, pos and finish are scratch values shared by several coroutines, so their
 * contents belong to whichever routine wrote them last.
 */
using System.Collections;
using DG.Tweening;
using ObjectPooling;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame {
    public class BossD : MonoBehaviour {
        Transform tr;
        public Transform gun1;
        public Transform[] guns;
        Vector3[] paths;
        GameObject hogeGo;
        Vector3 hogeVec;
        Vector3 pos;
        float finish;

        public void Awake() {
            tr = transform;
            paths = new Vector3[4];
        }

        public IEnumerator Start_Blue() {
            tr.rotation = Quaternion.LookRotation(Vector3.forward);
            // Entry runs from z -120 to z 20 short of the arena, then settles at (0,0,5) over 3
            // seconds, easing out.
            paths[0].Set(0, 3, -120);
            paths[1].Set(0, 3, -20);
            paths[2].Set(0, 0, 5);
            // The last waypoint is repeated so the four-slot array ends on (0,0,5).
            paths[3] = paths[2];
            tr.position = paths[0];
            tr.DOPath(paths, 3, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.OutSine);
            yield return gCon.inst.WaitSeond(3);
        }

        public IEnumerator Attack1_Blue() {
            StartCoroutine(HomingMove(0.5f, 7, 5));
            for (var a = 0; a < 50; a++) {
                hogeGo = gCon.inst.enemyPool.Spawn(gCon.inst.mine[0], gun1.position, Quaternion.identity).gameObject;
                // The random angle 0 to 359 about Y turns Vector3.right into a flat vector of
                // length 3; at 90 degrees it gives (0,0,-3).
                hogeVec = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up) * Vector3.right * 3;
                // ExecuteEvents.Execute calls the handler right away, so the lambda reads hogeVec
                // before the next loop pass overwrites it.
                ExecuteEvents.Execute<PRecieveMessage>(hogeGo, null,
                    (recieveTarget, y) => recieveTarget.SetVelocity(hogeVec, Random.onUnitSphere));
                yield return gCon.inst.WaitSeondRank(0.1f);
            }
        }

        public IEnumerator Wait(float wait) {
            yield return gCon.inst.WaitSeond(wait);
        }

        public IEnumerator Attack2_Blue() {
            // The integer Range excludes its maximum, so the target lies at x -6 to 5 and z 2 to
            // 9, always at y 0.
            hogeVec.Set(Random.Range(-6, 6), 0, Random.Range(2, 10));
            tr.DOMove(hogeVec, 0.5f).SetEase(Ease.InOutSine);
            yield return gCon.inst.WaitSeond(0.2f);
            // Firing starts 0.2 seconds into the 0.5-second move, so shots leave while the boss is
            // still moving.
            StartCoroutine(Shot1_Blue());
            yield return gCon.inst.WaitSeond(0.5f);
        }

        public IEnumerator Shot1_Blue() {
            for (var a = 0; a < 5; a++) {
                // gun1 is re-aimed at the player before each of the 5 volleys, which come 0.05
                // seconds apart.
                gun1.LookAt(gCon.inst.playerTr);
                ParticleBulletSystem.ParticleManager.manager.Emit_MultiWay(2, gun1,
                    20, 0, 1 * gCon.inst.blueSize, 1, 10, 10, 3, 1);
                gCon.inst.LaserShotSound1(tr.localPosition);
                yield return gCon.inst.WaitSeond(0.05f);
            }
        }

        public void LookTween_Forward() {
            tr.DORotate(Vector3.zero, 1).SetEase(Ease.InOutSine);
        }

        public void LookTween_Back() {
            tr.DORotate(Vector3.up * 180, 1).SetEase(Ease.InOutSine);
        }

        public void MoveUp() {
            tr.DOLocalMoveZ(15, 1).SetEase(Ease.Linear);
        }

        public IEnumerator HomingMove(float speed, float z, float time) {
            // finish is a field, so a second HomingMove started while one runs would reset both
            // loops' end time.
            finish = Time.time + time;
            while (Time.time < finish) {
                // Each frame closes a fraction deltaTime*speed of the gap: at 60 fps with speed
                // 0.5 that is about 0.8 percent. The z target is z units beyond the player, 7 when
                // started from Attack1_Blue.
                pos.x = Mathf.Lerp(tr.localPosition.x, gCon.inst.playerTr.localPosition.x, Time.deltaTime * speed);
                pos.y = 0;
                pos.z = Mathf.Lerp(tr.localPosition.z, gCon.inst.playerTr.localPosition.z + z, Time.deltaTime * speed);
                tr.localPosition = pos;
                yield return gCon.inst.WaitSeond(Time.deltaTime);
            }
        }
    }
}
