/*
 * Sends a pooled enemy down the negative z axis at a rank-scaled speed, weaving sideways and
 * firing by colour. OnSpawned sets the cruising velocity and starts Evade and one firing
 * coroutine. Evade switches the sideways target speed between a push away from the current side
 * and zero. FixedUpdate eases velocity toward these targets, clamps position, banks with sideways
 * speed and asks for despawn below z -7, using gCon.inst.hogeVec as scratch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame
{

    public class ZakoA : MonoBehaviour, SpawnMessage
    {
        public Transform gun;
        public enemyColor ec;

        Rigidbody rb;
        Transform tr;
        Vector3 moveTargetPosition;
        int hogeInt;
        float hogeFloat;
        Vector3[] movePath;
        float currentSpeed;
        float targetManeuver;

        void Awake()
        {
            tr = transform;
            rb = GetComponent<Rigidbody>();
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        public void OnSpawned()
        {
            rb.velocity = Vector3.back * (8f * gCon.inst.rank);
            // currentSpeed is negative, -8*rank, and FixedUpdate eases the z speed back toward it.
            currentSpeed = rb.velocity.z;

            StartCoroutine(Evade());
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
            }
        }

        IEnumerator Evade()
        {
            yield return new WaitForSeconds(Random.Range(.5f, 2f));
            while (true)
            {
                // Random.Range(2, 4) gives 2 or 3, and the sign opposes x: at x 4 the target is -2
                // or -3. Mathf.Sign(0) is 1, so at x 0 the target is negative.
                targetManeuver = Random.Range(2, 4) * -Mathf.Sign(transform.position.x);
                yield return gCon.inst.RandomWaitCoroutine(1f, 2f);
                targetManeuver = 0;
                yield return gCon.inst.RandomWaitCoroutine(1f, 2f);
            }
        }

        void FixedUpdate()
        {
            // x speed moves at most 4*deltaTime toward the target per step; z speed lerps back
            // toward the cruising speed.
            gCon.inst.hogeVec.Set(
           Mathf.MoveTowards(rb.velocity.x, targetManeuver, 4f * Time.deltaTime),
           0,
           Mathf.Lerp(rb.velocity.z, currentSpeed, Time.deltaTime)); ;
            rb.velocity = gCon.inst.hogeVec;


            gCon.inst.hogeVec = rb.position;
            // Keeps the enemy in x -6..6, y 0 and z -50..zMax.
            gCon.inst.hogeVec.Set(Mathf.Clamp(rb.position.x, -6f, 6f), 0, Mathf.Clamp(rb.position.z, -50f, gCon.inst.zMax));
            rb.position = gCon.inst.hogeVec;

            // Faces backward (yaw 180) and rolls 10 degrees per unit of sideways speed, capped at
            // 20: a speed of 3 gives 30, clamped to 20.
            rb.rotation = Quaternion.Euler(0, 180, Mathf.Clamp(rb.velocity.x * 10f, -20f, 20f));

            // Sent on every step while below -7, until the handler removes the object.
            if (rb.position.z < -7f)
            {
                ExecuteEvents.Execute<DespawnRecieveMessage>(gameObject, null,
                    (recieveTarget, y) => recieveTarget.DoDespawn());
            }
        }

        IEnumerator Red()
        {
            while (true)
            {
                // The integer overload gives 1 up to 9-difficulty, for example 1..7 at difficulty
                // 2, before rank scaling; each volley is then 10 shots.
                yield return gCon.inst.WaitSeondRank(Random.Range(1, 10 - gCon.inst.difficulty));
                for (int i = 0; i < 10; i++)
                {
                    gCon.inst.RedShot(gun, 40f);
                    yield return gCon.inst.WaitSeond(Time.deltaTime * 2f / Time.timeScale);
                }
            }
        }


        IEnumerator Blue()
        {
            while (true)
            {
                // The float overload is used here, so the upper bound 10-difficulty can itself
                // occur.
                yield return gCon.inst.RandomWaitCoroutineRank(1f, 10 - gCon.inst.difficulty);
                ParticleBulletSystem.ParticleManager.manager.Emit_OneShot(2, gun, 10f * gCon.inst.rank, 1f * gCon.inst.blueSize);
                gCon.inst.LaserShotSound1(gun.position);
            }
        }

        IEnumerator Green()
        {
            while (true)
            {
                yield return gCon.inst.RandomWaitCoroutineRank(1f, 10f);
                if (gCon.inst.zakoA_Green_CanFire)
                    gCon.inst.ShotGun_Green(gun, (int)(5f * gCon.inst.rank), 10f + gCon.inst.rank, true);
            }
        }
    }
}
