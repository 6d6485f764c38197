/*
 * Flies a pooled enemy along the waypoints it receives through SetPath and fires a pattern chosen
 * by ec. SetPath starts Evade, which moves moveTargetPosition to the next waypoint each
 * rank-scaled second, and one firing coroutine. FixedUpdate steers the Rigidbody toward
 * moveTargetPosition, only turning its velocity while waypoints remain and then adding a pull
 * toward the target. Once z has dropped to zMin, Evade picks random targets in a box. OnDespawned
 * stops all coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame
{

    public class NGF : MonoBehaviour, DeSpawnMessage, PathMessage
    {
        public Transform gun;
        public enemyColor ec;

        Rigidbody rb;
        Transform tr;
        Vector3 moveTargetPosition;
        int hogeInt;
        float hogeFloat;
        Vector3[] movePath;
        Vector3 prePos;

        void Awake()
        {
            tr = transform;
            rb = GetComponent<Rigidbody>();
        }
        int nowPath;
        Vector3 targetDirection;

        public void SetPath(Vector3[] path)
        {
            // After game over no movement or firing starts.
            if (gCon.inst.gameover)
            {
                return;
            }
            movePath = path;
            // Started before LookAt because StartCoroutine runs Evade up to its first yield, which
            // has by then put the first waypoint in moveTargetPosition.
            StartCoroutine(Evade());
            tr.LookAt(moveTargetPosition);
            // Launch speed is 30 along the new facing; FixedUpdate then bends this velocity.
            rb.velocity = tr.forward * 30f;

            switch (ec)
            {
                case enemyColor.Blue:
                    StartCoroutine(Blue());
                    break;
                case enemyColor.Red:
                    StartCoroutine(Red());
                    break;
                case enemyColor.Green:
                    StartCoroutine(Green());
                    break;
                case enemyColor.Purple:
                    StartCoroutine(Purple());
                    break;
                // Teal starts no firing coroutine.
                case enemyColor.Teal:

                    break;
            }
        }

        public void OnDespawned()
        {
            StopAllCoroutines();
        }

        IEnumerator Red()
        {
            while (true)
            {
                yield return gCon.inst.RandomWaitCoroutineRank(1f, 5f);
                if (gCon.inst.zakoA_Red_CanFire)
                    gCon.inst.RedAnyWayShot(gun, 20f, 20f, 5, 3);
            }
        }

        IEnumerator Blue()
        {

            while (true)
            {
                yield return gCon.inst.RandomWaitCoroutineRank(1f, 5f);
                if (gCon.inst.zakoA_Blue_CanFire)
                    gCon.inst.BlueShot(gun, 20f);
            }
        }
        IEnumerator Green()
        {
            while (true)
            {
                yield return gCon.inst.RandomWaitCoroutineRank(1f, 5f);
                if (gCon.inst.zakoA_Green_CanFire)
                    gCon.inst.ShotGun_Green(gun, (int)(20f * gCon.inst.rank), 30f, true);
            }
        }
        IEnumerator Purple()
        {
            while (true)
            {
                yield return gCon.inst.RandomWaitCoroutineRank(1f, 5f);
                // The lead time is random from 0.1 to 0.5/rank, for example up to 0.25 at rank 2,
                // and the laser fires at the predicted point after waiting that same time.
                hogeFloat = Random.Range(0.1f, 0.5f / gCon.inst.rank);
                prePos = gCon.inst.PlayerMovementPrediction(hogeFloat);
                yield return gCon.inst.WaitSeond(hogeFloat);
                gCon.inst.LaserAttack(gun, prePos);
            }
        }

        IEnumerator Evade()
        {
            nowPath = 0;
            // nowPath is shared with FixedUpdate: with 3 waypoints, setting the third makes
            // nowPath 3, so FixedUpdate switches to its pull branch as soon as the last target is
            // set.
            while (nowPath < movePath.Length)
            {
                moveTargetPosition = movePath[nowPath];
                nowPath++;
                yield return gCon.inst.WaitSeondRank(1f);
            }

            // Holds the last waypoint as the target until z is at or below gCon.inst.zMin.
            while (rb.position.z > gCon.inst.zMin)
                yield return null;
            while (true)
            {
                // Random roaming targets with x in -6..6 and z in -3..6, renewed each rank-scaled
                // second.
                moveTargetPosition.Set(Random.Range(-6f, 6f), 0, Random.Range(-3f, 6f));
                yield return gCon.inst.WaitSeondRank(1f);
            }

        }

        void FixedUpdate()
        {
            if (!gCon.inst || gCon.inst.gameover)
                return;
            if (movePath.Length > nowPath)
            {
                targetDirection = moveTargetPosition - rb.position;
                // Adds a unit acceleration along the facing, so speed slowly grows while the path
                // is followed.
                rb.AddForce(tr.forward, ForceMode.Acceleration);
                // A magnitude delta of 0 keeps the speed and turns the velocity by at most
                // 2*rank*deltaTime radians a step.
                rb.velocity = Vector3.RotateTowards(rb.velocity, targetDirection, Time.deltaTime * 2f * gCon.inst.rank, 0);
                // LookRotation needs a non-zero direction.
                if (rb.velocity != Vector3.zero)
                {
                    rb.rotation = Quaternion.Lerp(rb.rotation, Quaternion.LookRotation(rb.velocity), Time.deltaTime * 10f);
                }
            }
            else
            {
                targetDirection = moveTargetPosition - rb.position;
                // The acceleration grows with distance and rank, pulling the enemy toward its
                // current target.
                rb.AddForce((moveTargetPosition - rb.position) * gCon.inst.rank, ForceMode.Acceleration);
                rb.velocity = Vector3.RotateTowards(rb.velocity, targetDirection, Time.deltaTime * 2f * gCon.inst.rank, 0);
                if (rb.velocity != Vector3.zero)
                {
                    rb.rotation = Quaternion.Lerp(rb.rotation, Quaternion.LookRotation(rb.velocity), Time.deltaTime * 5f);
                }
            }


        }
    }
}
