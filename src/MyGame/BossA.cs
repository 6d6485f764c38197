/*
 * Controls a boss enemy. Public move, look and shot methods tween its transform with DOTween and
 * fire patterns through ParticleManager, gCon.inst helpers and pooled sounds. The coroutine
 * versions repeat a pattern until a time limit. Most move durations are divided by gCon.inst.rank,
 * so a higher rank gives quicker moves. The red and blue timed barrages raise the shared
 * gCon.inst.bulletHellCount through AddBulletHell and lower it when they finish. heldBulletHell
 * mirrors those units so OnDespawned can return what a stopped barrage still holds. The TimeOut
 * coroutines fly the boss off along Z while firing, then ask the game object to despawn.
 */
using DG.Tweening;
using ParticleBulletSystem;
using PathologicalGames;
using System.Collections;
using UnityEngine;

namespace MyGame
{
    public class BossA : MonoBehaviour, DeSpawnMessage
    {
        private Transform tr;
        /// <summary>
        /// Muzzle for the square and aimed patterns. Several patterns rotate it or point it with
        /// LookAt, so its heading carries over from one pattern to the next.
        /// </summary>
        public Transform gun1;
        /// <summary>
        /// Green patterns fire from every element or from guns[0]. DoShot1_Green also turns
        /// guns[0], so the array needs at least one entry for those methods.
        /// </summary>
        public Transform[] guns;

        /// <summary>
        /// How many units of gCon.inst.bulletHellCount this boss holds, one per running barrage.
        /// This stops the count from being given back twice or not at all.
        /// </summary>
        int heldBulletHell;

        public void Awake()
        {
            tr = transform;
        }

        /// <summary>
        /// StopAllCoroutines cancels a barrage before it reaches SubstractBulletHell. The held
        /// units are checked here so that the count they added is still returned exactly once.
        /// </summary>
        public void OnDespawned()
        {
            // Kills the tweens running on this transform so a pooled object does not keep moving
            // after it is despawned.
            tr.DOKill();
            StopAllCoroutines();
            if (heldBulletHell > 0)
            {
                gCon.inst.bulletHellCount -= heldBulletHell;
                heldBulletHell = 0;
            }
        }

        public void MoveTween(Vector3 pos, float duration)
        {
            // Dividing by rank shortens the move as rank rises: duration 3 at rank 1.5 gives a 2
            // second tween.
            tr.DOMove(pos, duration / gCon.inst.rank)
              .SetEase(Ease.InOutSine);
        }

        public void MoveTweenZ(float z, float duration)
        {
            tr.DOMoveZ(z, duration / gCon.inst.rank)
                .SetEase(Ease.InOutSine);
        }

        public void MoveRandom(float duration)
        {
            // The int overload of Random.Range excludes its upper bound, so x is a whole number
            // from -6 to 5 and z is one from 0 to 9. Vector3 is a value type, so DOMove gets a
            // copy, and later reuse of the shared hogeVec does not move this target.
            gCon.inst.hogeVec.Set(Random.Range(-6, 6), 0, Random.Range(0, 10));
            tr.DOMove(gCon.inst.hogeVec, duration)
                .SetEase(Ease.InOutSine);
        }

        public void MoveRandomX(float duration, float z)
        {
            gCon.inst.hogeVec.Set(Random.Range(-6, 6), 0, z);
            tr.DOMove(gCon.inst.hogeVec, duration / gCon.inst.rank)
                .SetEase(Ease.InOutSine);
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
        /// Returns at once while the barrage runs as a coroutine on this component, so
        /// StopAllCoroutines in OnDespawned can end it midway.
        /// </summary>
        public void Shot1_Red()
        {
            StartCoroutine(Shot1_Red_Coroutine());
        }

        public void Shot1_Blue()
        {
            StartCoroutine(Shot1_Blue_Coroutine());
        }

        public void Shot1_Green()
        {
            StartCoroutine(Shot1_Green_Coroutine());
        }

        public void Shot2_Red()
        {
            ParticleManager.manager.Emit_MultiWay(5, tr,
                     20, 0.2f, 0.3f * gCon.inst.redSize, 0f, 20, 1f, 10, 5);
            PoolManager.Pools["Sound"].Spawn(gCon.inst.vulcanSound2, gun1.position, Quaternion.identity);
        }

        public void Shot2_Blue()
        {
            ParticleManager.manager.Emit_MultiWay(2, tr,
                     20, 0.2f, 1f * gCon.inst.blueSize, 0f, 20, 3f, 4, 2);
            PoolManager.Pools["Sound"].Spawn(gCon.inst.laserShotSound2, gun1.position, Quaternion.identity);
        }

        public void Shot2_Green()
        {
            gCon.inst.ShotGun_Green_Boss(guns[0], 20, 20, true);
        }

        public void Shot3_Red()
        {
            StartCoroutine(Shot3_Red_Coroutine());
        }

        public void Shot3_Blue()
        {
            StartCoroutine(Shot3_Blue_Coroutine());
        }

        public void Shot3_Green()
        {
            StartCoroutine(Shot3_Green_Coroutine());
        }

        private void DoShot1_Red()
        {
            ParticleManager.manager.Emit_SquareShot(5, gun1,
                60, 0.3f * gCon.inst.redSize, 4, 50);
            // Turning gun1 between calls makes successive square volleys sweep around. At 60
            // frames per second, each call turns it about 1.5 degrees.
            gun1.Rotate(Vector3.up, 90f * Time.deltaTime);
            PoolManager.Pools["Sound"].Spawn(gCon.inst.vulcanSound2, gun1.position, Quaternion.identity);
        }

        private void DoShot1_Blue()
        {
            ParticleManager.manager.Emit_SquareShot(2, gun1, 20,
               1f * gCon.inst.blueSize, 6, 5);
            ParticleManager.manager.Emit_SquareShot(2, gun1, 30,
               1f * gCon.inst.blueSize, 6, 5);
            // Turns 120 degrees per second of frame time. Shot1_Blue_Coroutine adds a further -45
            // degree step every so often.
            gun1.Rotate(Vector3.up, 120f * Time.deltaTime);
            gCon.inst.LaserShotSound1(gun1.position);
        }

        private void DoShot1_Green()
        {
            for (int i = 0; i < guns.Length; i++)
            {
                gCon.inst.ShotGun_Green_Boss(guns[i], 10, 3, false);
            }
            ParticleManager.manager.Emit_SquareShot(16, gun1, 20,
              1, 6, 20);
            guns[0].Rotate(Vector3.up, 30f * Time.deltaTime);
        }

        private IEnumerator Shot1_Red_Coroutine()
        {
            // Takes one bullet-hell unit before the first wave. The SubstractBulletHell call below
            // returns it only if the loop runs to its end.
            AddBulletHell();
            // The deadline is checked before each wave, so waves fire for about 5 seconds and the
            // last one can start just before the limit.
            float finish = Time.time + 5f;
            while (Time.time < finish)
            {
                DoShot1_Red();
                yield return gCon.inst.WaitSeond(0.01f);
            }
            SubstractBulletHell();
        }

        private IEnumerator Shot1_Blue_Coroutine()
        {
            AddBulletHell();
            float finish = Time.time + 5f;
            // f grows by a fixed 0.03 per wave rather than by elapsed time. Sixteen waves reach
            // 0.48 and the 17th passes 0.5, so gun1 jumps back 45 degrees every 17 waves and f
            // restarts at 0.
            float f = 0f;
            while (Time.time < finish)
            {
                f += 0.03f;
                DoShot1_Blue();
                if (f > 0.5f)
                {
                    gun1.Rotate(Vector3.up, -45);
                    f = 0f;
                }
                yield return gCon.inst.WaitSeond(0.03f);
            }
            SubstractBulletHell();
        }

        private IEnumerator Shot1_Green_Coroutine()
        {
            float finish = Time.time + 5f;
            while (Time.time < finish)
            {
                DoShot1_Green();
                yield return gCon.inst.wfs002;
            }
        }

        private IEnumerator Shot3_Red_Coroutine()
        {
            // Holds the player's Transform, so each LookAt below reads the current position and
            // the aim follows the player through the 2 second burst.
            Transform player = gCon.inst.playerTr;
            float finish = Time.time + 2f;
            WaitForSeconds wfs = new WaitForSeconds(0.05f);
            while (Time.time < finish)
            {
                gun1.LookAt(player);
                ParticleManager.manager.Emit_MultiWay(5, gun1,
                  10, 1, 0.3f * gCon.inst.redSize, 1f, 20, 4, 10, 1);
                PoolManager.Pools["Sound"].Spawn(gCon.inst.vulcanSound2, gun1.position, Quaternion.identity);
                yield return gCon.inst.WaitSeond(0.05f);
            }
        }

        private IEnumerator Shot3_Blue_Coroutine()
        {
            Transform player = gCon.inst.playerTr;
            float finish = Time.time + 2f;
            WaitForSeconds wfs = new WaitForSeconds(0.05f);
            while (Time.time < finish)
            {
                gun1.LookAt(player);
                ParticleManager.manager.Emit_MultiWay(2, gun1,
                  10, 1, 1f * gCon.inst.blueSize, 1f, 20, 4, 4, 1);
                PoolManager.Pools["Sound"].Spawn(gCon.inst.laserShotSound1, gun1.position, Quaternion.identity);
                gCon.inst.LaserShotSound1(gun1.position);
                yield return wfs;
            }
        }

        private IEnumerator Shot3_Green_Coroutine()
        {
            Transform player = gCon.inst.playerTr;
            float finish = Time.time + 2f;
            WaitForSeconds wfs = new WaitForSeconds(0.05f);
            while (Time.time < finish)
            {
                gun1.LookAt(player);
                gCon.inst.ShotGun_Green_Boss(guns[0], 10, 20, false);
                yield return wfs;
            }
        }

        /// <summary>
        /// A public iterator, so nothing runs until a caller passes it to StartCoroutine. The boss
        /// eases out to z 40 over 5 seconds while repeating the red square volley. SendMessage then
        /// calls DoDespawn on this game object's components and logs an error if none has that
        /// method.
        /// </summary>
        public IEnumerator TimeOut()
        {
            tr.DOMoveZ(40f, 5f)
                .SetEase(Ease.InSine);
            float finish = Time.time + 5f;
            WaitForSeconds wfs = new WaitForSeconds(0.01f);
            while (Time.time < finish)
            {
                DoShot1_Red();
                yield return wfs;
            }
            this.gameObject.SendMessage("DoDespawn");
        }

        /// <summary>
        /// Same exit as TimeOut, but firing the blue volley every 0.03 seconds.
        /// </summary>
        public IEnumerator TimeOut_Blue()
        {
            tr.DOMoveZ(40f, 5f)
               .SetEase(Ease.InSine);
            float finish = Time.time + 5f;
            WaitForSeconds wfs = new WaitForSeconds(0.03f);
            while (Time.time < finish)
            {
                DoShot1_Blue();
                yield return wfs;
            }
            this.gameObject.SendMessage("DoDespawn");
        }

        /// <summary>
        /// Same exit as TimeOut, with the green volley paced by gCon.inst.wfs002.
        /// </summary>
        public IEnumerator TimeOut_Green()
        {
            tr.DOMoveZ(40f, 5f)
                .SetEase(Ease.InSine);
            float finish = Time.time + 5f;
            while (Time.time < finish)
            {
                DoShot1_Green();
                yield return gCon.inst.wfs002;
            }
            this.gameObject.SendMessage("DoDespawn");
        }

        /// <summary>
        /// Must be paired with SubstractBulletHell or cleared by OnDespawned. Overlapping barrages
        /// each hold their own unit.
        /// </summary>
        public void AddBulletHell()
        {
            heldBulletHell++;
            gCon.inst.bulletHellCount++;
        }

        /// <summary>
        /// Called once per finished barrage. The held units and the shared count drop together, so
        /// OnDespawned later subtracts only what is still outstanding.
        /// </summary>
        public void SubstractBulletHell()
        {
            heldBulletHell--;
            gCon.inst.bulletHellCount--;
        }
    }
}
