/*
 * Pooled player bullet from the Bullet pool. Each spawn sets it moving forward at 50 with 10
 * health, and it is despawned when it rises above the top of the camera view after one second,
 * after five seconds, on its first collider hit, or when particle hits use up its health. Two
 * guards stop a double despawn: DoDespawn acts only while health is above 0 and then zeroes it,
 * while OnCollisionEnter and Damage act only while active is true and then clear it. OnDespawned
 * cancels the five-second timer so a reused bullet starts without one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyGame
{
    public class NormalShotBullet : MonoBehaviour, DamageMessage, SpawnMessage, DeSpawnMessage
    {
        //耐久値
        [HideInInspector] public float health;
        //刚体
        public Rigidbody rb;
        //trasform
        public Transform tr;
        //有効かどうか、二重の処理を防ぐ
        private bool active = true;
        //開枪音效
        public GameObject fireSound;
        //出生時間
        private float startTime;
        //ビューポート座標
        private Vector3 vp;
        //衝突した粒子事件のリスト
        private List<ParticleCollisionEvent> collisionEvents;
        /// <summary>
        /// Left at its default value and used only to fill collisionEvents to the required length.
        /// </summary>
        private ParticleCollisionEvent pce;
        private int num;
        private float power;
        private int numCollisionEvents;
        private void Reset()
        {
            tr = GetComponent<Transform>();
            rb = GetComponent<Rigidbody>();
        }
        //画面の上に出たら消す
        void LateUpdate()
        {
            if (Camera.main == null)
            {
                return;
            }
            vp = Camera.main.WorldToViewportPoint(tr.localPosition);
            // A viewport y above 1 means the bullet is past the top edge of the camera view.
            if (vp.y > 1 && Time.time > startTime + 1)
            {
                DoDespawn();
            }
        }
        //剥がしボール
        public void DoDespawn()
        {
            if (health > 0)
            {
                health = 0;
                PathologicalGames.PoolManager.Pools["Bullet"].Despawn(tr);
            }
            collisionEvents = null;
        }
        public void OnSpawned()
        {
            active = true;
            rb.velocity = tr.forward * 50;
            this.health = 10;
            collisionEvents = new List<ParticleCollisionEvent>();
            // The fire sound plays only while fewer than 10 enemies are listed.
            if (gCon.inst.enemies.Count < 10)
            {
                //発射音
                gCon.inst.soundPool.Spawn(fireSound, tr.localPosition, Quaternion.identity);
            }
            Invoke("DoDespawn", 5.0f);
            startTime = Time.time;
        }
        public void OnDespawned()
        {
            CancelInvoke();
        }
        //被弾処理する
        private void OnCollisionEnter(Collision collision)
        {
            //一度だけ処理する
            if (!active)
                return;
            else
                active = false;
            //ダメージを送る
            gCon.inst.SendDamage(collision.gameObject, gCon.inst.normalShot.GetPower());
            //ボール剥がす
            PathologicalGames.PoolManager.Pools["Bullet"].Despawn(tr);
            //衝突エフェクトを発生させる
            ParticleBulletSystem.ParticleManager.manager.Emit(0, 1, tr.localPosition);
        }
        //受け取ったダメージ
        public void Damage(float damage)
        {
            this.health -= damage;
            if (this.health <= 0)
            {
                if (active)
                {
                    active = false;

                    //剥がして
                    PathologicalGames.PoolManager.Pools["Bullet"].Despawn(tr);
                    //衝突エフェクトを発生させる
                    ParticleBulletSystem.ParticleManager.manager.Emit(0, 1, tr.localPosition);
                }
            }
        }
        //粒子の衝突につけてやんお
        private void OnParticleCollision(GameObject other)
        {
            //HPが0より低い場合は、剥さないで終了
            if (this.health <= 0) return;
            // The hitting system is stored in a field on gCon.inst and read back for the calls
            // below.
            gCon.inst.hogeParticleSystem = other.GetComponent<ParticleSystem>();
            //安定容量が変わったら、リストを更新する
            int safeLength = gCon.inst.hogeParticleSystem.GetSafeCollisionEventSize();
            // Grown only when shorter than the safe size; OnSpawned gives each spawn a new empty
            // list.
            if (collisionEvents.Count < safeLength)
            {
                collisionEvents.Clear();
                for (int i = 0; i < safeLength; i++) collisionEvents.Add(pce);
            }
            power = 1;
            //もし対応した弾のリストにこの弾があれば
            if (ParticleBulletSystem.ParticleManager.manager.particleObject.Contains(other))
            {
                num = ParticleBulletSystem.ParticleManager.manager.particleObject.IndexOf(other);
                power = ParticleBulletSystem.ParticleManager.manager.GetPower(num);
            }
            numCollisionEvents = gCon.inst.hogeParticleSystem.GetCollisionEvents(gameObject, collisionEvents);
            // Damage is power per event times the event count: power 2 with 3 events takes health
            // from 10 to 4.
            Damage(power * numCollisionEvents);
        }
    }
}
