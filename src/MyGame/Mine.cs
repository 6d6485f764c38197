/*
 * A mine that goes off after a timer, on any damage, or when a collider tagged Player enters its
 * trigger. It is despawned once it falls 2 units behind gCon.inst.zMin. Going off plays an alert;
 * 0.355 s later the mine turns toward the player, fires a cycle shot and sends a death message.
 */
using UnityEngine;
using PathologicalGames;
using UnityEngine.EventSystems;

namespace MyGame
{
    public class Mine : MonoBehaviour , PRecieveMessage,DamageMessage, SpawnMessage, DeSpawnMessage
    {
        public Rigidbody rb;
        public Transform tr;

        /// <summary>
        /// Set by the first Attack and cleared on spawn, so a mine goes off at most once per spawn
        /// however many triggers, hits or timers arrive.
        /// </summary>
        bool death;

        private void Awake()
        {
            tr = transform;
        }

        public void SetTimer(float hoge)
        {
            Invoke("Attack", hoge);
        }

        public void OnSpawned()
        {
            death = false;
        }

        public void OnDespawned()
        {
            // Cancels a pending timer or Death call, so it cannot fire on a pooled mine after it
            // is reused.
            CancelInvoke();
        }

        public void SetVelocity(Vector3 vec,Vector3 ang)
        {
            rb.velocity = vec;
            rb.angularVelocity = ang;
        }

        public void Damage(float f)
        {
            Attack();
        }

        public void Update()
        {
            if(rb.position.z < gCon.inst.zMin - 2)
            {
                // Despawning goes through a DespawnRecieveMessage handler on the same object
                // rather than through the pool directly.
                ExecuteEvents.Execute<DespawnRecieveMessage>(gameObject, null, (recieveTarget, y) => { recieveTarget.DoDespawn(); });
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if(other.tag == "Player")
            {
                Attack();
            }
        }

        void Attack()
        {
            if (death)
            {
                return;
            }

            death = true;

            gCon.inst.soundPool.Spawn(gCon.inst.alertSound1, rb.position, Quaternion.identity);    
           
            Invoke("Death", 0.355f);
        }

        void Death()
        {
            tr.LookAt(gCon.inst.playerTr.localPosition);
            ParticleBulletSystem.ParticleManager.manager.Emit_CycleShot(2, tr, 20, 1f, 1 * gCon.inst.blueSize, 1, 10, 16, 1);

            ExecuteEvents.Execute<DeathRecieveMessage>(gameObject, null, (recieveTarget, y) => { recieveTarget.Death(); });
        }
    }
}
