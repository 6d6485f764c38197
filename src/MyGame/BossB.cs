/*
 * Controls a boss enemy with DOTween moves and coroutine routines: entry moves, moves toward the
 * player's x, ramming charges and a timed exit. Shots fire from every transform in guns, and
 * sounds come from the pool named Sound at the body's local position. The coroutine routines are
 * public iterators that a caller must run with StartCoroutine. A caller that yields on one resumes
 * only after its last wait. OnDespawned stops coroutines and kills tweens so a reused object
 * starts with no motion left over. TimeOut ends by calling DoDespawn on the EnemyHealth of the
 * same object.
 */
using DG.Tweening;
using ParticleBulletSystem;
using PathologicalGames;
using System.Collections;
using UnityEngine;

namespace MyGame
{
    public class BossB : MonoBehaviour, DeSpawnMessage
    {
        private Transform tr;
        public Transform gun1;
        public Transform[] guns;

        public void Awake()
        {
            tr = transform;
        }

        public void OnDespawned()
        {
            StopAllCoroutines();
            tr.DOKill();
        }

        public IEnumerator Start_Blue()
        {
            // Faces backwards before the entry so the spin below starts from a known heading.
            tr.rotation = Quaternion.LookRotation(Vector3.back);
            tr.DOLocalMoveZ(10, 5 / gCon.inst.rank)
                .SetEase(Ease.OutSine);
            // The spin lasts as long as the move. At rank 1 that is 5 seconds at 144 degrees per
            // second, which is 720 degrees or two turns. At rank 2 it is 2.5 seconds and one turn.
            float finish = Time.time + 5 / gCon.inst.rank;
            while (Time.time < finish)
            {
                tr.Rotate(Vector3.forward, 144f * Time.deltaTime);
                yield return null;
            }
            // Frame-sized steps do not land exactly on whole turns, so the rotation is reset to
            // face backwards at the end.
            tr.rotation = Quaternion.LookRotation(Vector3.back);
        }

        public IEnumerator Start_Red()
        {
            tr.rotation = Quaternion.LookRotation(Vector3.back);
            // This move is not divided by rank, and the body does not spin.
            tr.DOLocalMoveZ(10, 2)
                .SetEase(Ease.OutSine);
            yield return gCon.inst.wfs2;
            tr.rotation = Quaternion.LookRotation(Vector3.back);
        }

        public void MoveToPlayerX(float duration, float z)
        {
            // The player's x is read once at the call, so the tween heads for where the player was
            // then, with y forced to 0.
            tr.DOMove(new Vector3(gCon.inst.playerTr.position.x, 0, z), duration / gCon.inst.rank)
                .SetEase(Ease.InOutSine);
        }

        public void MoveX(float duration, float x)
        {
            tr.DOMoveX(x, duration / gCon.inst.rank)
                .SetEase(Ease.OutSine);
        }

        public void MoveZ(float duration, float z)
        {
            tr.DOMoveZ(z, duration / gCon.inst.rank)
                .SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// Starting this as a coroutine lets a caller yield on a rank-scaled pause.
        /// </summary>
        public IEnumerator Wait(float wait)
        {
            yield return gCon.inst.WaitSeondRank(wait);
        }

        public void Shot1_Blue()
        {
            for (int i = 0; i < guns.Length; i++)
            {
                ParticleManager.manager.Emit_OneShot(2, guns[i], 20, 1f * gCon.inst.blueSize);
            }
            PoolManager.Pools["Sound"].Spawn(gCon.inst.laserShotSound2, tr.localPosition, Quaternion.identity);
        }

        public void Shot1_Red()
        {
            // Runs five volleys from a separate coroutine, so the call returns at once.
            StartCoroutine(Shot1_Red_Coroutine(5));
        }
        private IEnumerator Shot1_Red_Coroutine(int count)
        {
            // Each volley fires one shot from every gun and plays one sound, then waits on
            // gCon.inst.wfs002. With 4 guns and count 5, that is 20 shots.
            for (int j = 0; j < count; j++)
            {
                for (int i = 0; i < guns.Length; i++)
                {
                    ParticleManager.manager.Emit_OneShot(5, guns[i], 60,
                        0.3f);
                }
                PoolManager.Pools["Sound"].Spawn(gCon.inst.vulcanSound2, tr.localPosition, Quaternion.identity);
                yield return gCon.inst.wfs002;
            }
        }

        public void Shot2_Blue()
        {
            for (int i = 0; i < guns.Length; i++)
            {
                ParticleManager.manager.Emit_MultiWay(2, guns[i],
                10, 1, 1f * gCon.inst.blueSize, 1f, 20, 4, 2, 1);
            }
            PoolManager.Pools["Sound"].Spawn(gCon.inst.laserShotSound2, tr.localPosition, Quaternion.identity);
        }

        public void Shot2_Red()
        {
            for (int i = 0; i < guns.Length; i++)
            {
                ParticleManager.manager.Emit_MultiWay(5, guns[i],
                  10, 1, 0.3f, 1f, 20, 4, 2, 5);
            }
            PoolManager.Pools["Sound"].Spawn(gCon.inst.vulcanSound2, tr.localPosition, Quaternion.identity);
        }

        private void HomingX(float speed)
        {
            // Moves x part of the way to the player's x each frame, about 1/60 of the gap at 60
            // frames per second and speed 1. Mathf.Lerp clamps its fraction to 1, so a very long
            // frame snaps straight to the player's x. The current z is kept so a running DOMoveZ
            // tween still controls depth, and y is forced to 0.
            tr.position = new Vector3(Mathf.Lerp(tr.position.x, gCon.inst.playerTr.position.x,
               Time.deltaTime * speed), 0, tr.position.z);
        }

        /// <summary>
        /// Runs in four phases. First, 2 seconds backing off to z 20 while homing and spinning two
        /// turns per second. Then a 0.5 second linear charge to z -6, 1 second of spinning alone,
        /// and finally a 2 second turn and return to z 10.
        /// </summary>
        public IEnumerator Ramming1_Blue()
        {
            tr.DOMoveZ(20, 2)
                .SetEase(Ease.OutSine);
            float finish = Time.time + 2f;
            while (Time.time < finish)
            {
                HomingX(1f);
                tr.Rotate(Vector3.forward, 2 * 360 * Time.deltaTime);
                yield return null;
            }
            tr.DOMoveZ(-6, 0.5f)
                .SetEase(Ease.Linear);
            finish = Time.time + 0.5f;
            while (Time.time < finish)
            {
                HomingX(1f);
                tr.Rotate(Vector3.forward, 2 * 360 * Time.deltaTime);
                yield return null;
            }
            finish = Time.time + 1f;
            while (Time.time < finish)
            {
                tr.Rotate(Vector3.forward, 2 * 360 * Time.deltaTime);
                yield return null;
            }
            Vector3 tmp = tr.rotation.eulerAngles;
            // RotateMode.Fast takes the shortest way, and 540 degrees about up ends at the same
            // heading as 180, facing backwards as the entry routines set.
            tr.DORotate(Vector3.up * 540, 2, RotateMode.Fast)
                .SetEase(Ease.InOutCirc);
            tr.DOMoveZ(10, 2)
                .SetEase(Ease.InOutSine);
            yield return gCon.inst.wfs2;
        }

        public IEnumerator Ramming1_Red()
        {
            // The back-off here lasts only 1 second, homes at speed 2 and does not spin until the
            // charge.
            tr.DOMoveZ(20, 1)
                .SetEase(Ease.OutSine);
            float finish = Time.time + 1f;
            while (Time.time < finish)
            {
                HomingX(2f);
                yield return null;
            }
            tr.DOMoveZ(-6, 0.5f)
                .SetEase(Ease.Linear);
            finish = Time.time + 0.5f;
            while (Time.time < finish)
            {
                HomingX(1f);
                tr.Rotate(Vector3.forward, 2 * 360 * Time.deltaTime);
                yield return null;
            }
            finish = Time.time + 1f;
            while (Time.time < finish)
            {
                tr.Rotate(Vector3.forward, 2 * 360 * Time.deltaTime);
                yield return null;
            }
            Vector3 tmp = tr.rotation.eulerAngles;
            tr.DORotate(Vector3.up * 540, 2, RotateMode.Fast)
                .SetEase(Ease.InOutCirc);
            tr.DOMoveZ(10, 1)
                .SetEase(Ease.InOutSine);
            yield return gCon.inst.wfs1;
        }

        public void LookTween_Forward()
        {
            tr.DORotateQuaternion(Quaternion.LookRotation(Vector3.forward), 1f)
                .SetEase(Ease.InOutSine);
        }

        public void LookTween_Back()
        {
            tr.DORotateQuaternion(Quaternion.LookRotation(Vector3.back), 1f)
                .SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// Follows the player's x for 5 seconds while spinning. It keeps doing so for 5 more
        /// seconds while a linear tween drives z to -20. Lerping by deltaTime closes about 1/60 of
        /// the x gap per frame at 60 frames per second.
        /// </summary>
        public IEnumerator TimeOut()
        {
            Transform player = gCon.inst.playerTr;
            float finish = Time.time + 5f;
            Vector3 pos;
            while (Time.time < finish)
            {
                pos.x = Mathf.Lerp(tr.position.x, player.position.x,
                        Time.deltaTime);
                pos.y = 0;
                pos.z = tr.position.z;
                tr.position = pos;
                tr.Rotate(Vector3.forward, 2 * 360 * Time.deltaTime);
                yield return null;
            }
            tr.DOMoveZ(-20, 5)
                .SetEase(Ease.Linear);
            finish = Time.time + 5f;
            while (Time.time < finish)
            {
                pos.x = Mathf.Lerp(tr.position.x, player.position.x,
                    Time.deltaTime);
                pos.y = 0;
                pos.z = tr.position.z;
                tr.position = pos;
                tr.Rotate(Vector3.forward, 2 * 360 * Time.deltaTime);
                yield return null;
            }
            // Needs an EnemyHealth on the same object.
            GetComponent<EnemyHealth>().DoDespawn();
        }
    }
}
