/*
 * Chases a point three units in +z from the player and runs a colour-specific firing pattern over
 * its gun array. On spawn Blue or Red starts a coroutine. Blue fires from every gun after each
 * wfs05 wait. Red fires from guns 2 and 3 every wfs005 while RedShot fires bursts from guns 0 and
 * 1 whenever zakoC_Red_CanFire is set. OnDespawned stops them all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame
{

    public class ZakoC : MonoBehaviour, SpawnMessage, DeSpawnMessage
    {
        public enemyColor ec;
        public Transform[] gun;

        float startX;
        Vector3 pos;
        Transform tr;
        Rigidbody rb;

        void Awake()
        {
            tr = transform;
            rb = GetComponent<Rigidbody>();
        }

        public void OnSpawned()
        {
            startX = transform.localPosition.x;
            switch (ec)
            {
                case enemyColor.Blue:
                    StartCoroutine(Blue());
                    break;
                case enemyColor.Red:
                    StartCoroutine(Red());
                    break;
                case enemyColor.Green:
                    break;
                case enemyColor.Purple:
                    break;
                case enemyColor.Teal:
                    break;
            }

        }
        public void OnDespawned()
        {
            StopAllCoroutines();
        }

        IEnumerator Blue()
        {
            yield return gCon.inst.WaitSeondRank(1f);

            pos.x = Random.Range(-6, 6);
            pos.y = 0f;
            pos.z = -8f;

            while (true)
            {
                yield return gCon.inst.wfs05;
                for (int i = 0; i < gun.Length; i++)
                {
                    ParticleBulletSystem.ParticleManager.manager.Emit_MultiWay(2, gun[i], 5f, 1f, 1f * gCon.inst.blueSize, 1f, 60f, 5f, 3, 1);
                    gCon.inst.LaserShotSound1(gun[i].position);
                }
            }
        }

        void FixedUpdate()
        {
            // The acceleration is the offset to that point times rank, so it grows with distance
            // and rank.
            rb.AddForce((gCon.inst.playerTr.localPosition + Vector3.forward * 3f - rb.position) * gCon.inst.rank, ForceMode.Acceleration);
        }

        IEnumerator Red()
        {
            yield return gCon.inst.WaitSeondRank(1f);

            pos.x = Random.Range(-6, 6);
            pos.y = 0f;
            pos.z = -8f;

            // Runs next to the loop below, so both patterns fire at once; StopAllCoroutines ends
            // both.
            StartCoroutine(RedShot());
            while (true)
            {
                yield return gCon.inst.wfs005;
                // Uses gun[2] and gun[3], so Red needs at least four guns.
                for (int i = 2; i < 4; i++)
                {
                    ParticleBulletSystem.ParticleManager.manager.Emit_MultiWay(5, gun[i], 20f, 0.2f, 0.5f, 0, 10f, 1f, 4, 1);
                    gCon.inst.VulcanSound1(gun[i].position);
                };
            }
        }

        IEnumerator RedShot()
        {
            while (true)
            {
                if (gCon.inst.zakoC_Red_CanFire)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        // The second argument is 20 + (int)(5*rank) and the last is 40 + 10*rank:
                        // rank 2 gives 30 and 60.
                        gCon.inst.ShotGun_Red(gun[i], 20 + (int)(5f * gCon.inst.rank), 30f, 40f + 10f * gCon.inst.rank);
                        gCon.inst.soundPool.Spawn(gCon.inst.vulcanSound2, gun[i].position, Quaternion.identity);
                        yield return gCon.inst.WaitSeondRank(0.2f);
                    }
                }
                // Without this yield, a false flag would spin the loop forever within one frame.
                yield return null;
            }
        }
    }
}
