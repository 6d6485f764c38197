/*
 * Drives a boss that enters at z 50 and first drifts while a ring of pooled laser bits orbits it.
 * Once every bit is inactive, it loops through randomly chosen attack patterns until it is
 * despawned. MainCoroutine is the timeline: it spawns the bits, sets drift targets through
 * SetMovement, and then hands control to Attack2 or RandomMoveLaser. FixedUpdate applies the drift
 * each physics step and keeps the bits pinned to bitPoint, while attack coroutines move the body
 * with DOTween tweens or HomingMove and move the arm targets with local tweens. OnDespawned stops
 * the coroutines and clears the bit list, so the next OnSpawned rebuilds both.
 */
using DG.Tweening;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MyGame
{
    public class Evolve1 : MonoBehaviour, SpawnMessage, DeSpawnMessage, OnDeathMessage
    {
        public GameObject laser;
        public Transform rightGun;
        public Transform leftGun;
        public Transform rightTarget;
        public Transform leftTarget;
        public Transform left;
        public Transform right;
        public GameObject booster;
        public GameObject laseBitPrefab;
        public Transform[] bitPoint;
        public Transform bitRoot;
        public Transform centerGun;
        public GameObject coreExplosion;
        public GameObject boosterExploion;
        public GameObject armExplosion;
        public GameObject sciExplosion;

        public Transform[] arm;
        public Transform[] sci;


        /// <summary>
        /// Picks which formula FixedUpdate uses. Under WorldPos, moveTargetPos is a world point;
        /// under PlayerPos, it is an offset from the player. Under None, the drift is zeroed so
        /// that tweens and HomingMove alone move the body.
        /// </summary>
        MoveType moveType;
        public enum MoveType
        {
            WorldPos,
            PlayerPos,
            None,
        }

        float moveSpeed;
        Vector3 moveTargetPos;
        Transform tr;
        Rigidbody rb;
        /// <summary>
        /// Current drift velocity in units per second. FixedUpdate eases it toward the target
        /// rather than setting it directly, unless SetMovement is called with quickMove.
        /// </summary>
        Vector3 moveVec;
        /// <summary>
        /// Scratch vector that many methods overwrite. Vector3 is a struct, so handing it to a
        /// tween passes a copy, and a later Set does not change a running tween.
        /// </summary>
        Vector3 hogeVec;
        Vector3 lastLeftSciPos;
        Vector3 lastRightSciPos;
        /// <summary>
        /// Holds one spawned bit per bitPoint entry, in the same order, because BitUpdate pairs
        /// laserBit[i] with bitPoint[i].
        /// </summary>
        List<Transform> laserBit = new List<Transform>();

        

        private void Awake()
        {
            tr = transform;
            rb = GetComponent<Rigidbody>();
        }

        /// <summary>
        /// The spawn point is fixed at (0, 0, 50) before the timeline starts.
        /// </summary>
        public void OnSpawned()
        {
            tr = transform;

            tr.position = Vector3.forward * 50;
            StartCoroutine(MainCoroutine());
        }
        public void OnDespawned()
        {
            laserBit.Clear();
            StopAllCoroutines();
        }

        /// <summary>
        /// Stores speed, type and target for FixedUpdate. With quickMove, the velocity jumps
        /// straight to full speed along the line to the target instead of easing up from its old
        /// value: speed 1 from (0,0,50) toward (0,0,10) gives moveVec (0,0,-1).
        /// </summary>
        void SetMovement(float speed,Vector3 target,MoveType type, bool quickMove = false)
        {
            moveSpeed = speed;
            moveType = type;
            moveTargetPos = target;

            if (quickMove)
            {
                moveVec = (moveTargetPos - tr.position).normalized * speed;
            }
        }

        /// <summary>
        /// Each bit is spawned from the enemy pool facing backwards and rolled a further 90 degrees
        /// per index, so four bitPoints give rolls of 0, 90, 180 and 270.
        /// </summary>
        public IEnumerator MainCoroutine()
        {
            for (int i = 0; i < bitPoint.Length; i++)
            {
                laserBit.Add(gCon.inst.enemyPool.Spawn(laseBitPrefab, bitPoint[i].position, Quaternion.Euler(0, 180, i * 90)));
            }

            // A speed of 0.1 makes the easing very slow, so the body glides from its spawn point
            // toward the origin during the 5-second wait.
            SetMovement(0.1f, Vector3.zero, MoveType.WorldPos);

            yield return gCon.inst.WaitSeond(5);

            // This phase lasts while any bit is still active. Every 3 seconds a new random target
            // is chosen, and the bits are polled every frame. Once none is active, the break
            // leaves the 3-second loop and the outer condition, now false, ends the phase. With no
            // bitPoints the list is empty, so the phase ends on its first frame.
            float finish = Time.time + 3;
            bool laserActive = true;
            while (laserActive )
            {
                SetMovement(1f, gCon.inst.RandomVector(-6, 6, 0, 15), MoveType.WorldPos);
                finish = Time.time + 3;
                while (finish > Time.time)
                {
                    laserActive = false;
                    for(int i =0; i < laserBit.Count; i++)
                    {
                        if (laserBit[i].gameObject.activeSelf)
                        {
                            laserActive = true;
                        }
                    }
                    if(laserActive == false)
                    {
                        break;
                    }
                    yield return null;
                }
            }

            // Endless attack loop: a coin flip picks Attack2 or RandomMoveLaser(3), and each is
            // awaited in full before the next pick. The extra yield keeps at least one frame
            // between patterns.
            while (true)
            {
                if (Random.Range(0, 2) == 0)
                {
                    yield return StartCoroutine(Attack2());
                }
                else
                {
                    yield return StartCoroutine(RandomMoveLaser(3));
                }

                yield return null;
            }
        }

        IEnumerator RandomMoveLaser(int count)
        {
            // Kills any running tween on the body first, so an older DOMove does not fight the
            // random moves.
            DOTween.Kill(tr);
            // The pass count scales with the whole part of rank: count 3 at rank 2.4 gives 6
            // passes, and any rank below 1 gives 0 passes, so the coroutine ends at once.
            count *= Mathf.FloorToInt(gCon.inst.rank);

            for (int i = 0; i < count;i++)
            {
                ArmReset();
                // Integer Random.Range excludes its upper bound, so x is one of -6..5 and z one of
                // 5..19.
                hogeVec.x = Random.Range(-6, 6);
                hogeVec.y = 0;
                hogeVec.z = Random.Range(5, 20);
                // Each move takes 1/rank seconds, e.g. 0.5 s at rank 2. The loop below uses the
                // same span, so bursts of floor(10*rank) green bullets fire every 0.05 s only
                // while the body travels.
                tr.DOMove(hogeVec, 1f/gCon.inst.rank).SetEase(Ease.OutSine);
                float time = Time.time + (1f / gCon.inst.rank);

                while (time > Time.time)
                {
                    gCon.inst.ShotGun_Green(centerGun,Mathf.FloorToInt(10*gCon.inst.rank), 360, true);

                    yield return gCon.inst.WaitSeond(0.05f);
                }

                // After each move, the centre gun is turned toward the player, so the multi-way
                // volley is aimed, unlike the 360-degree bursts fired on the way.
                centerGun.LookAt(gCon.inst.playerTr);

                ParticleBulletSystem.ParticleManager.manager.Emit_MultiWay(2, centerGun, 5f * gCon.inst.rank, 1, 1f * gCon.inst.blueSize, 0, 20f, 6f, 4, 4);
                gCon.inst.soundPool.Spawn(gCon.inst.laserShotSound2, leftGun.position, Quaternion.identity);
                yield return gCon.inst.WaitSeondRank(0.5f);
            }
        }


        /// <summary>
        /// Eases moveVec toward the offset to the target by deltaTime times moveSpeed per step,
        /// then adds it into rb.position; inside FixedUpdate, deltaTime is the fixed step. With a
        /// 0.02 s step and speed 1, moveVec closes 2% of the gap each step, so the body speeds up
        /// smoothly and slows as the offset shrinks.
        /// </summary>
        private void FixedUpdate()
        {
            switch (moveType)
            {
                case MoveType.WorldPos:
                    moveVec = Vector3.Lerp(moveVec, moveTargetPos - rb.position, Time.deltaTime * moveSpeed);
                    break;
                case MoveType.PlayerPos:
                    // The target is the player's localPosition plus the stored offset, measured
                    // against the body's rb.position.
                    moveVec = Vector3.Lerp(moveVec, gCon.inst.playerTr.localPosition + moveTargetPos - rb.position, Time.deltaTime * moveSpeed);
                    break;
                case MoveType.None:
                    moveVec = Vector3.zero;
                    break;
            }
            rb.position += moveVec * Time.deltaTime;

            // Bits follow bitPoint in the same physics step that moves the body, so they stay
            // attached to it.
            BitUpdate();
        }

        /// <summary>
        /// Spins bitRoot about y at 180*rank degrees per second, which swings the bitPoints around
        /// the body. Each still-active bit is snapped to its point and rolled at 360*rank degrees
        /// per second; inactive bits are left alone.
        /// </summary>
        void BitUpdate()
        {
            bitRoot.Rotate(Vector3.up * 180 * gCon.inst.rank * Time.deltaTime);

            for (int i = 0; i < laserBit.Count; i++)
            {
                if (laserBit[i].gameObject.activeSelf)
                {
                    laserBit[i].position = bitPoint[i].position;
                    laserBit[i].Rotate(Vector3.forward * 360 * Time.deltaTime*gCon.inst.rank);
                }
            }
        }

        public void OnDeath()
        {
            Explosion();
        }

        public void Explosion()
        {
            // Shakes the camera and plays the big explosion sound. Core and booster effects spawn
            // at the body, then one arm effect per arm entry and one sci effect per sci entry,
            // each at that part's pose.
            Camera.main.DOShakeRotation(1, 0.5f, 1, 1, false);

            gCon.inst.ExplosionSoundBig(tr.position);
            

            ParticleBulletSystem.ParticleManager.manager.Emit(18, 1, tr.position);

            gCon.inst.effectPool.Spawn(coreExplosion, tr.position, tr.rotation);
            gCon.inst.effectPool.Spawn(boosterExploion, tr.position, tr.rotation);
            for (int i = 0; i < arm.Length; i++)
            {
                gCon.inst.effectPool.Spawn(armExplosion, arm[i].position, arm[i].rotation);
            }
            for (int i = 0; i < sci.Length; i++)
            {
                gCon.inst.effectPool.Spawn(sciExplosion, sci[i].position, sci[i].rotation);
            }
        }

        public void ItemSpawn()
        {

        }

        public IEnumerator Docking()
        {
            StopAllCoroutines();

            laser.SetActive(false);
            yield return gCon.inst.wfs05;

            yield return gCon.inst.wfs03;
            RoboticSound3();

            yield return gCon.inst.wfs03;
            RoboticSound3();
        }

        public void Scroll()
        {

        }

        /// <summary>
        /// Tweens to the player's x and the player's z plus 3 in 0.5 s. It then shows the laser for
        /// 2 s while homing each frame toward the player's z plus 5; Laser runs as its own
        /// coroutine, so the two overlap.
        /// </summary>
        public IEnumerator Attack1()
        {
            HomingTween(0.5f, 3);
            
            yield return gCon.inst.wfs05;
            StartCoroutine(Laser(2));
            float finish = Time.time + 2;
            while (Time.time < finish)
            {
                HomingMove(3, 5);
                yield return null;
            }
        }

        /// <summary>
        /// Shows the laser object for the given number of seconds, then hides it. If the coroutine
        /// is stopped in between, the laser stays shown.
        /// </summary>
        IEnumerator Laser(float time)
        {
            laser.SetActive(true);
            yield return new WaitForSeconds(time);
            laser.SetActive(false);
        }

        /// <summary>
        /// Runs two mirrored halves. In each, the body tweens to the player's z plus 10 and the arm
        /// targets wind up. One gun fires five shots 0.2 s apart while the body homes, then the
        /// body closes to the player's z plus 3 and the opposite arm strikes through the player
        /// before ArmReset. The first half fires the left gun and strikes with the right arm; the
        /// second swaps sides.
        /// </summary>
        public IEnumerator Attack2()
        {
            // MoveType.None makes FixedUpdate zero moveVec, so from here on only tweens and
            // HomingMove move the body.
            SetMovement(1, Vector3.forward * 10, MoveType.None, true);

            HomingTween(1, 10);
            hogeVec.Set(-4, 0, 2);
            leftTarget.DOLocalMove(hogeVec, 1);
            RoboticSound2();
            yield return gCon.inst.WaitSeond(1);

            hogeVec.Set(2.5f, 0, 1);
            rightTarget.DOLocalMove(hogeVec, 1).SetEase(Ease.InOutSine);

            // Homing and shooting are started without waiting, so they overlap with the next
            // target tween and the 1-second wait.
            StartCoroutine(HomingMoveCoroutine(3, 10, 1));
            StartCoroutine(Shot1_Left(5, 0.2f));

            hogeVec.Set(-2, 0, 2.5f);
            leftTarget.DOLocalMove(hogeVec, 1);
            RoboticSound2();

            yield return gCon.inst.WaitSeond(1);
            StartCoroutine(HomingMoveCoroutine(5, 3, 0.5f));

            yield return gCon.inst.WaitSeond(0.3f);
            // The strike is awaited, so ArmReset runs only after the arm has begun its return
            // tween.
            yield return StartCoroutine(BlowsRight());

            ArmReset();
            HomingTween(1, 10);
            hogeVec.Set(4, 0, 2);
            rightTarget.DOLocalMove(hogeVec, 1);
            RoboticSound2();
            yield return gCon.inst.WaitSeond(1);

            hogeVec.Set(-2.5f, 0, 1);
            leftTarget.DOLocalMove(hogeVec, 1).SetEase(Ease.InOutSine);

            StartCoroutine(HomingMoveCoroutine(3, 10, 1));
            StartCoroutine(Shot1_Right(5, 0.2f));

            hogeVec.Set(2, 0, 2.5f);
            rightTarget.DOLocalMove(hogeVec, 1);
            RoboticSound2();

            yield return gCon.inst.WaitSeond(1);
            StartCoroutine(HomingMoveCoroutine(5, 3, 0.5f));

            yield return gCon.inst.WaitSeond(0.3f);
            yield return StartCoroutine(BlowsLeft());

            ArmReset();
        }

        /// <summary>
        /// Shot3 first alternates gun shots five times. The body then homes for 2 s toward the
        /// player's z plus 5 while Shot2 fires four paired volleys and the laser shows for 2 s. The
        /// coroutine ends when the laser hides.
        /// </summary>
        public IEnumerator Attack3()
        {
            StopAllCoroutines();

            

            StartCoroutine(HomingTweenCoroutine(1, 5, 4, 1));
            yield return StartCoroutine(Shot3(5, 0.4f));

            RoboticSound();
            yield return new WaitForSeconds(0.5f);

            StartCoroutine(HomingMoveCoroutine(2, 5, 2));
            StartCoroutine(Shot2(4, 0.5f));

            yield return StartCoroutine(Laser(2));

        }

        void ArmReset()
        {
            // DOKill stops any running strike or wind-up tween on each target first, so it cannot
            // override the 1-second return to the rest positions (2, 0, 1.5) and (-2, 0, 1.5).
            rightTarget.DOKill();
            leftTarget.DOKill();

            hogeVec.Set(2, 0, 1.5f);
            rightTarget.DOLocalMove(hogeVec, 1);

            hogeVec.Set(-2, 0, 1.5f);
            leftTarget.DOLocalMove(hogeVec, 1);
        }

        void LaserSound(Vector3 pos)
        {
            gCon.inst.soundPool.Spawn(gCon.inst.laserShotSound2, pos, Quaternion.identity);
        }

        void  RoboticSound()
        {
            gCon.inst.soundPool.Spawn(gCon.inst.roboticSound1, tr.localPosition, Quaternion.identity);
        }

        void RoboticSound2()
        {
            gCon.inst.soundPool.Spawn(gCon.inst.roboticSound2, tr.localPosition, Quaternion.identity);
        }

        void RoboticSound3()
        {
            gCon.inst.soundPool.Spawn(gCon.inst.roboticSound3, tr.localPosition, Quaternion.identity);
        }

        /// <summary>
        /// Fires count multi-way volleys from the left gun, each with a laser sound at the gun,
        /// waiting the given time after each. Bullet size follows gCon.inst.blueSize.
        /// </summary>
        public IEnumerator Shot1_Left(int count, float wait)
        {
            for (int i = 0; i < count; i++)
            {
                ParticleBulletSystem.ParticleManager.manager.Emit_MultiWay(2, leftGun, 20, 0, 1f * gCon.inst.blueSize, 1, 10, 10, 3, 1);
                LaserSound(leftGun.position);
                yield return gCon.inst.WaitSeond(wait);
            }
        }

        /// <summary>
        /// Same volley as Shot1_Left, but from the right gun and with no sound call.
        /// </summary>
        public IEnumerator Shot1_Right(int count, float wait)
        {
            for (int i = 0; i < count; i++)
            {
                ParticleBulletSystem.ParticleManager.manager.Emit_MultiWay(2, rightGun, 20, 0, 1f * gCon.inst.blueSize, 1, 10, 10, 3, 1);
                yield return gCon.inst.WaitSeond(wait);
            }
        }

        /// <summary>
        /// Each round fires a wider volley from both guns at once and plays one laser sound at the
        /// body.
        /// </summary>
        public IEnumerator Shot2(int count, float wait)
        {
            for (int i = 0; i < count; i++)
            {
                ParticleBulletSystem.ParticleManager.manager.Emit_MultiWay(2, rightGun, 20, 0, 1f * gCon.inst.blueSize, 1, 20, 5, 5, 1);
                ParticleBulletSystem.ParticleManager.manager.Emit_MultiWay(2, leftGun, 20, 0, 1f * gCon.inst.blueSize, 1, 20, 5, 5, 1);

                LaserSound(tr.localPosition);
                yield return gCon.inst.WaitSeond(wait);
            }
        }

        /// <summary>
        /// Each round alternates between the guns: robotic sound, wait, right-gun volley, then
        /// robotic sound, wait, left-gun volley. One WaitForSeconds is built once and reused for
        /// every wait. The volley size here is a fixed 1, not scaled by blueSize.
        /// </summary>
        public IEnumerator Shot3(int count, float wait)
        {
            Transform target = gCon.inst.playerTr;
            WaitForSeconds w = new WaitForSeconds(wait);
         
            for (int i = 0; i < count; i++)
            {
                RoboticSound();
                yield return w;
                ParticleBulletSystem.ParticleManager.manager.Emit_MultiWay(2, rightGun, 20, 0, 1f, 1, 10, 10, 3, 1);
                LaserSound(rightGun.position);

                RoboticSound();
                yield return w;
                ParticleBulletSystem.ParticleManager.manager.Emit_MultiWay(2, leftGun, 20, 0, 1f, 1, 10, 10, 3, 1);
                LaserSound(leftGun.position);
            }
      
        }

        /// <summary>
        /// Aims the strike 5 units beyond the player along the line from the right gun. With the
        /// gun at (2,0,10) and the player at (2,0,0), the direction is (0,0,-1) and the target is
        /// (2,0,-5). The arm target reaches it in 0.2 s, then eases back to rest over 0.5 s.
        /// </summary>
        public IEnumerator BlowsRight()
        {
            hogeVec = gCon.inst.playerTr.localPosition;
            gCon.inst.hogeVec = hogeVec + (hogeVec - rightGun.position).normalized * 5;
            rightTarget.DOMove(gCon.inst.hogeVec, 0.2f);
            gCon.inst.soundPool.Spawn(gCon.inst.roboticSound3, tr.localPosition, Quaternion.identity);

            yield return gCon.inst.WaitSeond(0.2f);
            hogeVec.Set(2.0f, 0, 1.50f);
            rightTarget.DOLocalMove(hogeVec, 0.5f).SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// Mirror of BlowsRight for the left arm. The target's tweens are killed before the strike
        /// and again before the return, so no earlier tween fights either move.
        /// </summary>
        public IEnumerator BlowsLeft()
        {
            hogeVec = gCon.inst.playerTr.localPosition;
            gCon.inst.hogeVec = hogeVec + (hogeVec - leftGun.position).normalized * 5;
            leftTarget.DOKill();
            leftTarget.DOMove(gCon.inst.hogeVec, 0.2f);
            gCon.inst.soundPool.Spawn(gCon.inst.roboticSound3, tr.localPosition, Quaternion.identity);

            yield return gCon.inst.WaitSeond(0.2f);
            leftTarget.DOKill();
            hogeVec.Set(-2, 0, 1.50f);
            leftTarget.DOLocalMove(hogeVec, 0.5f).SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// Each call moves the target a deltaTime*speed fraction of the way to the player, so it
        /// must be called every frame to keep tracking.
        /// </summary>
        public void AimR(float speed)
        {
            rightTarget.position = Vector3.Lerp(rightTarget.position, gCon.inst.playerTr.localPosition, Time.deltaTime * speed);
        }

        public void AimL(float speed)
        {
            leftTarget.position = Vector3.Lerp(leftTarget.position, gCon.inst.playerTr.localPosition, Time.deltaTime * speed);
        }

        public void HomingX(float speed)
        {
            // Eases only x toward the player, forces y to 0 and keeps z.
            tr.position = new Vector3(Mathf.Lerp(tr.position.x, gCon.inst.playerTr.position.x, Time.deltaTime * speed), 0, tr.position.z);
        }

        /// <summary>
        /// Each call moves x toward the player's x and z toward the player's z plus z by the
        /// fraction deltaTime*speed, and sets y to 0. At speed 3 with 0.016 s frames, that closes
        /// about 4.8% of each gap per frame. gCon.inst.hogeVec is the shared scratch vector used to
        /// build the position.
        /// </summary>
        void HomingMove(float speed ,float z)
        {
            gCon.inst.hogeVec.Set(Mathf.Lerp(tr.localPosition.x, gCon.inst.playerTr.localPosition.x, Time.deltaTime * speed),0, Mathf.Lerp(tr.localPosition.z, gCon.inst.playerTr.localPosition.z+z, Time.deltaTime * speed));
            tr.localPosition = gCon.inst.hogeVec;
        }

        public IEnumerator HomingMoveCoroutine(float speed, float z, float time)
        {
            float finish = Time.time + time;

            while(Time.time < finish)
            {
                HomingMove(speed, z);

                yield return null;
            }
        }

        /// <summary>
        /// Tweens the body over the given duration to the player's x and z plus z at y 0. The goal
        /// is read once, so the tween does not follow the player's later movement.
        /// </summary>
        public void HomingTween(float duration, float z)
        {
            hogeVec.Set(gCon.inst.playerTr.localPosition.x, 0, gCon.inst.playerTr.localPosition.z + z);
            tr.DOMove(hogeVec, duration).SetEase(Ease.InOutSine);
        }

        public IEnumerator HomingTweenCoroutine(float duration, float z,int count,float wait)
        {
            WaitForSeconds w = new WaitForSeconds(wait);
            Transform player = gCon.inst.playerTr;

            for (int i  = 0; i < count;i++)
            {
                var tmp = tr.localPosition;
                tmp.x = player.localPosition.x;
                tmp.y = 0;
                tmp.z = player.localPosition.z + z;
                yield return w;
            }
        }
    }
}
