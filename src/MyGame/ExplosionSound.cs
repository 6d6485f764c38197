/*
 * Plays a pooled sound at a random pitch and returns it to the pool when the clip ends.
 */
using UnityEngine;

namespace MyGame
{
    public class ExplosionSound : MonoBehaviour, SpawnMessage, DeSpawnMessage
    {
        public float min;
        public float max;
        private Transform tr;
        private AudioSource au;   

        void Awake()
        {
            tr = transform;
            au = GetComponent<AudioSource>();
        }

        public void OnSpawned()
        {
            au.pitch = Random.Range(min, max);
            // Higher pitch plays faster: a 2 s clip at pitch 2 ends after 1 s.
            Invoke("DoDespawn", au.clip.length / au.pitch);
        }

        void DoDespawn()
        {
            gCon.inst.soundPool.Despawn(tr);
        }

        public void OnDespawned()
        {
            // Drops the pending DoDespawn after an early despawn.
            CancelInvoke();
        }
    }
}
