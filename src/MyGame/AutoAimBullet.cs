/*
 * Pooled bullet that flies along its forward axis at the auto-aim speed. It is removed when it
 * leaves the view, after five seconds, on hitting a collider, or when particle hits use up its
 * health, and every one of these paths goes through DoDespawn. OnSpawned sets velocity, health and
 * the collision-event list and schedules the timed removal; OnDespawned cancels that timer so a
 * reused bullet starts with none pending.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyGame
{
    public class AutoAimBullet : MonoBehaviour, DamageMessage, SpawnMessage, DeSpawnMessage, FloatMessage
    {
        [HideInInspector] public float health;
        public Rigidbody rb;
        public Transform tr;
        public GameObject fireSound;
        private void Reset()
        {
            tr = GetComponent<Transform>();
            rb = GetComponent<Rigidbody>();
        }

        //出生時間
        private float startTime;
        //画面内チェックを1フレームおきに行う
        private bool checkInview;
        //衝突した粒子事件のリスト
        private List<ParticleCollisionEvent> collisionEvents;
        void Update()
        {
            // Flipping the flag runs the view test on every other frame; the 0.2 second grace
            // after spawning keeps a bullet born near the screen edge from being removed at once.
            checkInview = !checkInview;
            if (checkInview && !gCon.inst.IsInView(tr.localPosition, 0.1f) && Time.time > startTime+0.2f)
            {
                DoDespawn();
            }
        }
        public void ReceiveFloat(float value)
        {
            // Scales the current velocity, so 0.5 halves the speed and 2 doubles it.
            rb.velocity *= value;
        }
        public void DoDespawn()
        {
            if (gameObject.activeSelf == false) return;
            gCon.inst.bulletPool.Despawn(tr);

            collisionEvents = null;
        }
        public void OnSpawned()
        {
            rb.velocity = tr.forward * gCon.inst.autoAim.speed;
            this.health = gCon.inst.weaponSelector.level[5];

            // Points at the shared list held by gCon.inst rather than allocating one per bullet.
            collisionEvents = gCon.inst.defaultCollisionEvents;
            //発射音效
            gCon.inst.soundPool.Spawn(fireSound, tr.position, Quaternion.identity);
            Invoke("DoDespawn", 5.0f);
            startTime = Time.time;
        }
        public void OnDespawned()
        {
            CancelInvoke();
        }

        private void OnCollisionEnter(Collision collision)
        {
            gCon.inst.SendDamage(collision.gameObject, gCon.inst.autoAim.damage);
            DoDespawn();
            //衝突エフェクトを発生させる
            ParticleBulletSystem.ParticleManager.manager.Emit(6, 20, tr.position);
        }
        public void Damage(float damage)
        {
            this.health -= damage;
            if (this.health <= 0)
            {
                DoDespawn();
                ParticleBulletSystem.ParticleManager.manager.Emit(6, 20, tr.position);
            }
        }
        private void OnParticleCollision(GameObject other)
        {
            Damage(gCon.inst.ReceiveParticleDamage(gameObject, other, collisionEvents));
            gCon.inst.DamageSound_Enemy(tr.localPosition);
        }
    }
}
