/*
 * Fires the laser prefab from the gun transforms in turn while the weapon's fire input is on and
 * the wait timer has run out, spending gauge scaled by the weapon level on each shot. The wait
 * timer is private, lowered every frame in Update and raised only by SetNextFireTime, so the delay
 * between shots comes entirely from calls to that method.
 */
using UnityEngine;

namespace MyGame
{
    public class LaserWeapon : MonoBehaviour
    {
        //レーザー兵器の番号
        public int weaponNumber;
        //レーザープレハブ
        public GameObject prefab;
        //レーザー発射位置
        public Transform[] gun;
        //レーザーの強さ
        public int damage;
        //デフォルトのレーザーの強さ
        private int defaultDamage;
        //Transformコンポーネント
        [HideInInspector]
        private Transform tr;
        //待機時間
        private float wait;

        void Awake()
        {
            tr = transform;
            // Cached once so OnEnable always scales from the inspector value: damage 3 at level 2
            // gives 6 on every enable instead of compounding to 12.
            this.defaultDamage = this.damage;
        }
        void OnEnable()
        {
            //レーザーの強さがレベルに応じて変化する
            this.damage = this.defaultDamage * gCon.inst.weaponSelector.level[weaponNumber];
        }
        void Update()
        {
            if (Time.timeScale == 0)
                return;
            if (Input.GetButton("WeaponSelect"))
                return;
            //待機時間をマイナス
            wait -= Time.deltaTime;
            // Double fire lowers the timer twice per frame, halving the delay.
            if (gCon.inst.isDoubleFire())
            {
                wait -= Time.deltaTime;
            }

            //射撃ボタンを押して、待機時間を過ぎた
            if (gCon.inst.CheckFire(weaponNumber) && wait <= 0)
            {
                //レーザーが使用不能か、ゲージ使用に失敗
                if (gCon.inst.weaponSelector.canUse[this.weaponNumber] == false || !gCon.inst.rc.UseGauge(10 * gCon.inst.weaponSelector.level[weaponNumber]))
                {
                    //使用不能音
                    gCon.inst.soundPool.Spawn(gCon.inst.uiSound2, Vector3.zero, Quaternion.identity);
                    return;
                }
                tr.position = gCon.inst.playerTr.localPosition;
                DoFire();
            }
        }
        //次に使う発射位置の番号
        int num;
        //レーザー発射する
        void DoFire()
        {
            //レーザープレハブを出して
            gCon.inst.bulletPool.Spawn(prefab, gun[num].position, gun[num].rotation);
            //射撃音
            gCon.inst.soundPool.Spawn(gCon.inst.laserSound, gCon.inst.playerTr.localPosition, Quaternion.identity);
            // Round-robin index over the gun transforms, wrapping to 0 after the last one.
            num++;
            if (num >= gun.Length)
                num = 0;
        }
        //射撃が可能になるまでの間、射撃ボタンを押しても発射しない時間を設定する
        public void SetNextFireTime(float distance)
        {
            // The delay is distance as a fraction of the z range, held between 0.05 and 0.5
            // seconds: with a range of 100, distance 20 gives 0.2 seconds and distance 100 gives
            // 0.5.
            this.wait = Mathf.Clamp(distance / (gCon.inst.zMax - gCon.inst.zMin), 0.05f, 0.5f);
        }
    }
}
