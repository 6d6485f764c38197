/*
 * Repeatedly fires a laser from gun, waiting a random rank-scaled time between waitMin and waitMax
 * before each shot. The loop starts on spawn and stops on despawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MyGame
{
    public class LaserBit : MonoBehaviour, SpawnMessage, DeSpawnMessage
    {
        public float waitMin;
        public float waitMax;
        public Transform gun;
        public bool checkRaycast;
        public LayerMask layer;

        public void OnSpawned()
        {
            StartCoroutine(FireCoroutine());
        }

        public void OnDespawned()
        {
            StopAllCoroutines();
        }

        IEnumerator FireCoroutine()
        {
            while(true)
            {
                yield return gCon.inst.RandomWaitCoroutineRank(waitMin, waitMax);

                if (checkRaycast)
                {
                    // With checkRaycast set, a shot is skipped if anything on layer lies within
                    // 100 units along the gun's forward axis, ignoring triggers. The loop then
                    // waits and tries again.
                    if (Physics.Raycast(gun.position, gun.forward, 100, layer, QueryTriggerInteraction.Ignore))
                    {
                        continue;
                    }
                }

                gCon.inst.LaserAttack(gun);
            }
        }
    }
}
