/*
 * Controls a boss that enters on its own. Start launches Start_Green, which flies a curved path
 * through three points while firing and then sets right for later Attack2 calls. Attack2 swings
 * the body from side to side, turning more slowly the more health remains, and fires shorter
 * bursts as it travels. Every burst goes through Shot_Green_Coroutine, which repeats
 * gCon.inst.ShotGun_Green with rank-scaled waits until its time runs out.
 */
using DG.Tweening;
using ParticleBulletSystem;
using System.Collections;
using UnityEngine;

namespace MyGame
{
    public class BossC : MonoBehaviour, DeSpawnMessage
    {
        private Transform tr;
        public Transform gun1;
        public Transform[] guns;

        private EnemyHealth eh;

        /// <summary>
        /// Sets the side the next Attack2 heads for: true sends the body toward x -30. Each call
        /// flips it.
        /// </summary>
        private bool right;

        private Vector3 hogeVec;

        private float rollTime;

        private float f;

        public void Awake()
        {
            tr = transform;
            eh = GetComponent<EnemyHealth>();
        }

        void Start()
        {
            StartCoroutine(Start_Green());
        }

        public void OnDespawned()
        {
            StopAllCoroutines();
            tr.DOKill();
        }

        public IEnumerator Start_Green()
        {
            tr.position = new Vector3(-10, 0, -20);
            // The shared gCon.inst.hogeVecList is cleared and refilled. Vector3 is a value type,
            // so each Add stores a copy, and resetting hogeVec does not change earlier points.
            gCon.inst.hogeVecList.Clear();
            gCon.inst.hogeVecList.Add(tr.position);
            gCon.inst.hogeVec.Set(-10, 0, 10);
            gCon.inst.hogeVecList.Add(gCon.inst.hogeVec);
            gCon.inst.hogeVec.Set(30, 0, 20);
            gCon.inst.hogeVecList.Add(gCon.inst.hogeVec);
            tr.DOPath(gCon.inst.hogeVecList.ToArray(), 5, PathType.CatmullRom, PathMode.Full3D)
                .SetEase(Ease.OutSine)
                .SetLookAt(0.5f, null, null);
            Shot1_Green();
            yield return gCon.inst.WaitSeond(5);
            right = true;
        }

        public void Shot1_Green()
        {
            StartCoroutine(Shot_Green_Coroutine(5, 1, 60, 0.05f, true));
        }

        private IEnumerator Shot_Green_Coroutine(float time, int count, float arc,
            float wait, bool lookAt)
        {
            float finish = Time.time + time;
            while (Time.time < finish)
            {
                gCon.inst.ShotGun_Green(gun1, count, arc, lookAt);
                yield return gCon.inst.WaitSeondRank(wait);
            }
        }

        public IEnumerator Attack2()
        {
            if (right)
            {
                hogeVec = Vector3.left * 30;
            }
            else
            {
                hogeVec = Vector3.right * 30;
            }
            right = !right;
            // Gives a whole number from 0 to 14, because the int overload of Random.Range excludes
            // its upper bound.
            hogeVec.z = Random.Range(0, 15);
            // Uses health over maximum health as a float: full health gives a 1 second turn, and a
            // quarter left gives 0.25 seconds.
            rollTime = (float)eh.health / eh.data.healthMax;
            tr.DORotate(Quaternion.LookRotation(hogeVec - tr.localPosition).eulerAngles,
                rollTime, RotateMode.Fast);
            yield return gCon.inst.WaitSeond(rollTime);
            tr.DOMove(hogeVec, 2)
                .SetEase(Ease.InOutSine);
            StartCoroutine(Shot_Green_Coroutine(1.5f, 10, 15, 0.2f, true));
            yield return gCon.inst.wfs2;
        }

        public void LookTween_Forward()
        {
            // Faces the boss forward again, whichever way it faced before.
            tr.rotation = Quaternion.LookRotation(Vector3.forward);
        }

        public void LookTween_Back()
        {
            tr.Rotate(Vector3.up * 180);
        }
    }
}
