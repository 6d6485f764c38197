using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MyGame
{
    public class Evolve1_Explosion : MonoBehaviour, SpawnMessage, DeSpawnMessage
    {
        public GameObject rend;
        public Vector3 range = Vector3.one * 2;
        public float durationMin = 1;
        public float durationMax = 2;

        Transform tr;
        Rigidbody rb;
        Vector3 pos;
        float finish;

        private void Awake()
        {
            tr = transform;
            rb = GetComponent<Rigidbody>();
        }

        public void OnSpawned()
        {
            StartCoroutine(Movement());
        }

        public void OnDespawned()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Debris flies in a random direction at speed 20 and is pooled back once it passes z =
        /// -20 or its duration ends, checked at the wfs01 interval.
        /// </summary>
        public IEnumerator Movement()
        {
            rend.SetActive(true);
            rb.velocity = Random.onUnitSphere * 20;
            rb.angularVelocity = Random.onUnitSphere * 10;
            finish = Time.time + Random.Range(durationMin, durationMax);
            while (tr.position.z > -20 && Time.time < finish)
            {
                yield return gCon.inst.wfs01;
            }

            gCon.inst.effectPool.Despawn(tr);
        }
    }
}
