/*
 * Tracks player hit points, invincibility and the loss of life parts. Awake registers this object,
 * its colliders and its transform on gCon.inst and picks the defense divisor from difficulty.
 * Particle hits and physical collisions feed Damage, which does nothing while invincible, divides
 * by defense, lets the barrier pay the hit, and then subtracts health. A hit that takes health
 * below 0, or any hit at 0, calls GuardBreak, which grants invincibility and in the second case
 * breaks a random lifeItem entry, ending the game when the engine is drawn while already out.
 * Update counts down invincibility, heals slowly after 10 quiet seconds and, while the engine is
 * out, sets off random explosions.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace MyGame
{
    public class PlayerHealth : MonoBehaviour, DamageMessage
    {
        //無敌かどうかのFlag
        public bool invincibility;
        //プレイヤーのTransform
        public Transform tr;
        //Damage時のサウンド
        public GameObject damageSound;
        //破壊時のパーティクル
        public GameObject explosionPrefab;
        //シールドのパーティクル
        public Transform shieldTransform;
        //被弾音を制御する、このタイムをおいたら、鳴らない
        private float lastDamageTime = 0;
        //アイテム取得用の大きさHitBox.
        public GameObject bigCollider;
        public Transform itemTrigger;
        // メインエンジンが生きてるかどうかのフラグ
        public bool mainEngine = true;
        //自機のHealth
        public float health = 100.0f;
        //自機の最大Health
        public float healthMax = 100.0f;
        //有効になった時のHealth
        private float lastHealth;
        //回復エフェクト
        public GameObject recoveryParticle;
        //出生時の無敵時間
        private float invincibilityTime;
        //死んだ時点をチェックする
        private int lastDeath;
        //防御能力(倍率でダメージを減らすなど)ステータス部分から数値を計算している
        public int defense = 1;
        //lifeパーカのリスト id
        public List<int> lifeItem;
        //壊されたlifeパーカのid
        private int randomBreak;
        //爆発エフェクトの発射間隔
        private float nextExplosionTime;
        //HPの自動回復時間
        private float recovTimer;
        //衝突した粒子事件のリスト
        private List<ParticleCollisionEvent> collisionEvents;
        void Awake()
        {
            //ここに必要なコンポーネント又はその他のデータを保存。
            gCon.inst.playerCollider = GetComponent<Collider>();
            gCon.inst.playerColliderBig = bigCollider.GetComponent<Collider>();
            gCon.inst.playerGo = gameObject;
            gCon.inst.playerTr = transform;
            gCon.inst.playerHealth = this;

            // Easy
            if (gCon.inst.difficulty == 0)
            {
                // Defense is a divisor in Damage, so difficulty 0 halves every hit.
                this.defense = 2;
            }
            // Normal or Hard
            else
            {
                this.defense = 1;
            }
        }
        void OnEnable()
        {
            //初期位置に配置する
            transform.position = -Vector3.forward * 5;
            //衝突イベントのリストを作る
            collisionEvents = new List<ParticleCollisionEvent>();
            //シールドを消す
            shieldTransform.gameObject.SetActive(false);
            //無敌かどうかをオフにする
            invincibility = false;
            //アイテムの引き寄せを終了する
            gCon.inst.itemParticle.homing = false;
            //現在のHPを記録する
            lastHealth = health;
            // Weapons are shown while the player is enabled and hidden again in OnDisable.
            gCon.inst.weaponsParent.SetActive(true);
        }
        void OnDisable()
        {
            //全ての時間を終了する
            StopAllCoroutines();
            CancelInvoke();
            gCon.inst.weaponsParent.SetActive(false);
        }
        void Update()
        {
            //回復時間をマイナス
            this.recovTimer -= Time.deltaTime;
            //無敵状態を確認する
            CheckInvincibility();
            if (!mainEngine)
            {
                // While the engine is out, a shake, effect, sound and random push repeat every 0.1
                // to 0.5 seconds.
                if (this.nextExplosionTime < Time.time)
                {
                    Camera.main.DOShakeRotation(0.2f, 0.2f, 1, 1f, false);
                    ParticleBulletSystem.ParticleManager.manager.Emit(0, 1, tr.localPosition + Random.insideUnitSphere);
                    gCon.inst.ExplosionSound(tr.localPosition);
                    gCon.inst.playerMove.rb.AddForce(Random.insideUnitSphere * 10, ForceMode.Impulse);
                    this.nextExplosionTime = Time.time + Random.Range(0.1f, 0.5f);
                }
                // In Damage the engine can only be hit at 0 health, so healing above 0 is what
                // brings it back and stops the explosions.
                if (this.health > 0)
                {
                    mainEngine = true;
                }
            }
        }
        //Health回復
        public void Heal(float heal, bool overload)
        {
            //過負荷状態
            if (overload)
            {
                // An overload heal may pass healthMax up to twice its value: with max 100 and
                // health 180, a heal of 50 gives 200.
                health += heal;
                health = Mathf.Clamp(health, 0.0f, healthMax * 2);
                return;
            }
            //未満だったら加算可能
            if (health < healthMax)
            {
                // Normal heals work only below healthMax and stop at it; health raised above max
                // by an overload is left alone.
                if (health + heal > healthMax)
                {
                    health = healthMax;
                }
                else
                {
                    health += heal;
                }
            }
        }
        //被弾
        public void Damage(float damage)
        {
            if (invincibility)
                return;
            //防御率でダメージを軽減
            damage /= this.defense;

            // Zero damage, or damage reduced to zero, does nothing, not even resetting the
            // recovery timer.
            if (damage <= 0)
                return;

            // A true result means the barrier's gauge paid for the hit.
            if (gCon.inst.barrier.DoGuard(damage))
                return;
            //health>0だったら
            if (health > 0)
            {
                // With health 5, a hit of 8 leaves -3: GuardBreak(true) gives invincibility
                // without breaking a part, and health is then clamped to 0. A later hit at 0 takes
                // the else path and breaks a part. A hit that leaves exactly 0 calls neither.
                health -= damage;
                //HP減少
                //被弾ボイス
                if (lastDamageTime != Time.time)
                {
                    Camera.main.DOShakeRotation(0.1f, 0.5f, 1, 1f, false);
                    gCon.inst.soundPool.Spawn(damageSound, tr.localPosition, Quaternion.identity);
                }
                if (health < 0)
                {
                    Camera.main.DOShakeRotation(0.1f, 2f, 1, 1f, false);
                    GuardBreak(true);
                }
            }
            //health<=0だったら
            else
            {
                Camera.main.DOShakeRotation(0.1f, 2f, 1, 1f, false);
                GuardBreak(false);
            }
            // Each counted hit restarts the 10 second recovery delay; CheckInvincibility heals
            // only once that delay has run out and health is below 30.
            lastDamageTime = Time.time;
            //10秒間被弾がなかったら回復スタート
            recovTimer = 10.0f;
            //HPが負数に下がらないように
            if (health < 0)
                health = 0;
        }
        //ガードブレイク処理
        public void GuardBreak(bool noBreak)
        {
            //無敵状態、又は同じフレーム中にすでに処理済み
            if (invincibility || Time.frameCount == lastDeath)
                return;
            lastDeath = Time.frameCount;
            // Each guard break also lowers the main gun's power level by one.
            gCon.inst.normalShot.Death();
            //過去の最高ランクを確認
            if (gCon.inst.highRank < gCon.inst.rank)
            {
                // Raising highRank lifts minRank to at least half of it, so a highRank of 4 makes
                // minRank at least 2.
                gCon.inst.highRank = gCon.inst.rank;
                //最低ランクを最高ランクの半分以上にする
                gCon.inst.minRank = Mathf.Max(gCon.inst.minRank, gCon.inst.highRank * 0.5f);
            }

            //ガードブレイクなし
            if (noBreak)
            {
                //無敵時間2秒
                SetInvincibility(2, true);
                //爆発エフェクト
                ParticleBulletSystem.ParticleManager.manager.Emit(23, 100, tr.localPosition);
                //爆発エフェクト音
                gCon.inst.soundPool.Spawn(gCon.inst.shieldBreakSound, tr.localPosition, Quaternion.identity);
                // A break without part loss returns here and skips the rank penalty below.
                return;
            }
            else
            {
                //壊す部分をランダムに選ぶ
                randomBreak = this.lifeItem[Random.Range(0, lifeItem.Count)];
                // Id 0 is the main engine. Ids 1 to 8 break that weapon through weaponSelector and
                // remove one occurrence of the id, so it is not drawn again unless it is listed
                // more than once. Other ids do nothing.
                switch (randomBreak)
                {
                    //Main Engine
                    case 0:
                        // The engine id is removed only by EngineDamage, on its second hit.
                        EngineDamage();
                        break;

                    //Weapon
                    case 1:
                        gCon.inst.weaponSelector.WeaponBreak(randomBreak);
                        //一回だけ
                        lifeItem.Remove(randomBreak);
                        break;
                    //Weapon
                    case 2:
                        gCon.inst.weaponSelector.WeaponBreak(randomBreak);
                        //一回だけ
                        lifeItem.Remove(randomBreak);
                        break;
                    //Weapon
                    case 3:
                        gCon.inst.weaponSelector.WeaponBreak(randomBreak);
                        //一回だけ
                        lifeItem.Remove(randomBreak);
                        break;
                    //Weapon
                    case 4:
                        gCon.inst.weaponSelector.WeaponBreak(randomBreak);
                        //一回だけ
                        lifeItem.Remove(randomBreak);
                        break;
                    //Weapon
                    case 5:
                        gCon.inst.weaponSelector.WeaponBreak(randomBreak);
                        //一回だけ
                        lifeItem.Remove(randomBreak);
                        break;
                    //Weapon
                    case 6:
                        gCon.inst.weaponSelector.WeaponBreak(randomBreak);
                        //一回だけ
                        lifeItem.Remove(randomBreak);
                        break;
                    //Weapon
                    case 7:
                        gCon.inst.weaponSelector.WeaponBreak(randomBreak);
                        //一回だけ
                        lifeItem.Remove(randomBreak);
                        break;
                    //Weapon
                    case 8:
                        gCon.inst.weaponSelector.WeaponBreak(randomBreak);
                        //一回だけ
                        lifeItem.Remove(randomBreak);
                        break;
                }
            }
            //break next life
            if (lifeItem.Count != 0)
            {
                //無敵時間2秒
                SetInvincibility(2f, true);
                //爆発エフェクト
                ParticleBulletSystem.ParticleManager.manager.Emit(23, 100, tr.localPosition);
                // This block runs only while lifeItem still has entries, and each such break
                // lowers rank by 0.2.
                gCon.inst.soundPool.Spawn(gCon.inst.shieldBreakSound, tr.localPosition, Quaternion.identity);

                //ランクは上がっていけないように
                gCon.inst.rank -= 0.2f;

            }
        }
        //メインエンジンの残機-1
        private void EngineDamage()
        {
            // The first draw turns the engine off; a draw while it is already off removes one
            // engine id and ends the game.
            if (!mainEngine)
            {
                lifeItem.Remove(randomBreak);
                GameOver();
                return;
            }

            mainEngine = false;
            //Message
            gCon.inst.CautionText("Main Engine Damage", gCon.inst.red32);
            return;
        }
        //ゲームオーバー
        private void GameOver()
        {
            if (gCon.inst.gameover) return;
            //効果音を終了する
            gCon.inst.soundPool.DespawnAll();
            //爆発エフェクト
            PathologicalGames.PoolManager.Pools["Effect"].Spawn(explosionPrefab, tr.localPosition, Quaternion.identity);
            // Deactivating runs OnDisable, which stops this object's coroutines and hides the
            // weapons, so the GameOver coroutine is started on gCon.inst rather than on this
            // object.
            gameObject.SetActive(false);

            gCon.inst.StartCoroutine("GameOver");
        }
        //無敵状態を確認して、エフェクトを表示する
        public void CheckInvincibility()
        {
            //時間中
            if (invincibilityTime >= 0)
            {
                // The first frame of a countdown turns on invincibility, the shield and item
                // homing.
                if (invincibility == false)
                {
                    invincibility = true;
                    //シールド表示
                    shieldTransform.gameObject.SetActive(true);
                    // The shield's scale equals the remaining time, so a 2 second invincibility
                    // starts the shield at scale 2 and shrinks it to 0.
                    shieldTransform.localScale = Vector3.one * invincibilityTime;
                    //アイテムを引き寄せる
                    gCon.inst.itemParticle.homing = true;
                }
                //マイナス時間
                shieldTransform.localScale = Vector3.one * invincibilityTime;
                invincibilityTime -= Time.deltaTime;
            }
            //時間切れ
            else
            {
                //消えたあとの処理
                if (invincibility == true)
                {
                    // Runs once when the time runs out, turning the shield and item homing off.
                    invincibility = false;
                    //シールドを消す
                    shieldTransform.gameObject.SetActive(false);
                    //アイテムの引き寄せを終了する
                    gCon.inst.itemParticle.homing = false;
                }
            }

            //回復時間で治す
            if (recovTimer <= 0 && health < 30.0f)
            {
                // Heals Time.deltaTime per frame, which is 1 point per second, so going from 10 to
                // 30 takes 20 seconds while the recovery effect is shown.
                Heal(Time.deltaTime, false);
                if (!recoveryParticle.activeSelf)
                {
                    recoveryParticle.SetActive(true);
                }
            }
            else
            {
                if (recoveryParticle.activeSelf)
                {
                    recoveryParticle.SetActive(false);
                }
            }
        }
        //無敵状態
        public void SetInvincibility(float time, bool explosion)
        {
            // Replaces any remaining time rather than adding to it.
            invincibilityTime = time;
            //爆発エフェクトと音
            if (explosion)
            {
                //プレイヤー射撃爆発エフェクト
                ParticleBulletSystem.ParticleManager.manager.Emit(23, 100, tr.localPosition);
                gCon.inst.soundPool.Spawn(gCon.inst.shieldBreakSound, tr.localPosition, Quaternion.identity);
            }
        }
        ParticleSystem par;
        int safeLength;
        float power;
        int numCollisionEvents;
        int num;
        ParticleCollisionEvent pce;
        //被弾時
        private void OnParticleCollision(GameObject other)
        {
            // Unmatched objects find no par, so the check below fails for them.
            par = null;
            // Linear search for the ParticleManager system whose object is the one that hit; any
            // other object leaves par null and the method returns.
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
            // The list grows only when it is shorter than the safe size, and it is replaced on
            // each enable.
            if (collisionEvents.Count < safeLength)
            {
                collisionEvents.Clear();
                for (int i = 0; i < safeLength; i++) collisionEvents.Add(pce);
            }
            //取得した粒子事件とダメージ
            numCollisionEvents = par.GetCollisionEvents(gameObject, collisionEvents);
            // Power defaults to 1 for systems missing from particleObject; damage is power times
            // the number of events, so power 2 with 4 events sends 8 before defense.
            power = 1;
            //もし対応した弾のリストにこの弾があれば
            if (ParticleBulletSystem.ParticleManager.manager.particleObject.Contains(other))
            {
                //index
                num = ParticleBulletSystem.ParticleManager.manager.particleObject.IndexOf(other);
                //ダメージを取得する
                power = ParticleBulletSystem.ParticleManager.manager.GetPower(num);
            }

            Damage(power * numCollisionEvents);
        }
        void OnCollisionEnter(Collision collision)
        {
            //Powerup item判定
            if (collision.gameObject.tag.Equals("Item"))
                return;
            // Collision damage is a tenth of the impulse magnitude, so an impulse of 50 sends 5,
            // which defense 2 halves again. Objects tagged Item are ignored.
            Damage(collision.impulse.magnitude / 10);
        }
        void OnCollisionStay(Collision collision)
        {
            //Powerup item判定
            if (collision.gameObject.tag.Equals("Item"))
                return;
            // Runs on each physics step of contact, so sustained pushing keeps dealing damage.
            Damage(collision.impulse.magnitude / 10);
        }
    }
}
