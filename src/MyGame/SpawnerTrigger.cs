/*
 * Spawns a burst of enemies the first time something enters its trigger, then turns itself off.
 * Each enemy is placed at a random point between point1 and point2, with rotation blended by the
 * same factor and an optional random push along point1.forward. The number of enemies scales with
 * gCon.inst.rank.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MyGame
{
    public class SpawnerTrigger : MonoBehaviour
    {
        public GameObject prefab;
        public int count = 1;
        public float wait = 0.2f;
        public Transform point1;
        public Transform point2;
        public float z;
        public float delay;

        bool used = false;

        void OnTriggerEnter(Collider other)
        {
            if (used)
            {
                return;
            }
            // Set before the coroutine starts and never reset, so later contacts, even after
            // re-enabling, spawn nothing.
            used = true;
            StartCoroutine(Spawn());
        }

        Vector3 spawnPosition;
        Quaternion spawnRotation;
        float randomLerp;
        IEnumerator Spawn()
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            if (count <= 0)
            {
                count = 1;
            }
            // The count is scaled by rank and truncated: count 3 at rank 1.5 gives 4, while a rank
            // below 1/count gives none.
            for (int i = 0; i < (int)(count * gCon.inst.rank); i++)
            {
                // One factor drives both lerps so the rotation matches the chosen point.
                randomLerp = Random.Range(0f, 1f);
                spawnPosition = Vector3.Lerp(point1.position, point2.position, randomLerp);
                spawnRotation = Quaternion.Lerp(point1.rotation, point2.rotation, randomLerp);

                if (z != 0f)
                {
                    // Pushes forward by a random share of z; a negative z pushes backward.
                    spawnPosition += point1.forward * (z * Random.Range(0f, 1f));
                }
                gCon.inst.enemyPool.Spawn(prefab, spawnPosition, spawnRotation);
                if (wait > 0f)
                {
                    yield return gCon.inst.WaitSeond(wait);
                }
            }
            yield return null;
            this.gameObject.SetActive(false);
        }
    }
}
