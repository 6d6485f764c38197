/*
 * Shield that moves with the player by copying the player's rigidbody velocity every physics step,
 * and hides itself once the player object is inactive. It passes damage straight to PlayerHealth:
 * particle hits are matched against ParticleManager's systems, counted, and multiplied by that
 * system's power.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyGame
{
    public class MyShield : MonoBehaviour
    {
        //プレイヤーのコンポーネント
        private PlayerHealth ph;
        //刚体
        private Rigidbody rb;

        void Start()
        {
            rb = GetComponent<Rigidbody>();
            ph = gCon.inst.playerHealth;
            gCon.inst.shieldObject = gameObject;
        }

        void FixedUpdate()
        {
            //もしプレイヤーを消されたら、シールドも消す
            if (!ph.gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
            // Copying the velocity each step keeps the shield moving with the player rather than
            // under its own physics.
            rb.velocity = gCon.inst.playerMove.rb.velocity;
        }
        //敵弾に当たった
        public void Damage(float damage)
        {
            //プレイヤーに連絡する
            ph.Damage(damage);
        }
        //今ヒットして、衝突した粒子事件のリスト
        private List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();
        private ParticleSystem par;
        private int safeLength;
        private float power;
        private int numCollisionEvents;
        private int num;
        private ParticleCollisionEvent pce;
        //衝突した時
        private void OnParticleCollision(GameObject other)
        {
            // Finds the particle system of the hitting object; an unmatched object finds none.
            par = null;
            // Reset so the index check at the end cannot reuse an earlier hit's index; -1 means
            // the hitting object is not in particleObject.
            num = -1;
            for (int i = 0; i < ParticleBulletSystem.ParticleManager.manager.particle.Length; i++)
            {
                if (ParticleBulletSystem.ParticleManager.manager.particle[i].gameObject == other)
                {
                    par = ParticleBulletSystem.ParticleManager.manager.particle[i];
                    break;
                }
            }
            //敵弾のパーティクルを持つか確認する
            if (!par) return;
            //安定容量が変わったら、リストを更新する
            safeLength = par.GetSafeCollisionEventSize();
            // The list is rebuilt only when it is shorter than the safe size, so it never shrinks
            // and grows only when a larger size is first seen.
            if (collisionEvents.Count < safeLength)
            {
                collisionEvents.Clear();
                for (int i = 0; i < safeLength; i++) collisionEvents.Add(pce);
            }
            //取得した粒子事件とダメージ
            numCollisionEvents = par.GetCollisionEvents(gameObject, collisionEvents);
            // Power defaults to 1 for systems not listed in particleObject. Hits from the entry at
            // index 26 cause no damage; other hits deal power times the event count, so power 2
            // with 3 events gives 6.
            power = 1;
            //もし対応した弾のリストにこの弾があれば
            if (ParticleBulletSystem.ParticleManager.manager.particleObject.Contains(other))
            {
                //index
                num = ParticleBulletSystem.ParticleManager.manager.particleObject.IndexOf(other);
                //ダメージを取得する
                power = ParticleBulletSystem.ParticleManager.manager.GetPower(num);
            }
            //26番の弾ではダメージを受けない
            if (num != 26)
                Damage(power * numCollisionEvents);
        }
    }
}
