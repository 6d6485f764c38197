/*
 * Barrier that stays up while its weapon's fire input is held, draining gauge each frame at level
 * units per second, doubled under double fire. Showing it resets the barrier transform to scale 1
 * and tweens it to 1.5; releasing the input or failing to pay shrinks it to 0 and deactivates it
 * on a later frame. PlayerHealth.Damage calls DoGuard through gCon.inst.barrier to pay a hit from
 * the gauge while the barrier is up.
 */
using DG.Tweening;
using UnityEngine;

namespace MyGame
{
    public class PlayerBarrier : MonoBehaviour
    {        //バリアの番号
        public int weaponNumber;
        //バリアのトランスフォーム
        public Transform barrierTr;
        //使用中か
        public bool isBarrier;
        //武器のレベル
        public int level;
        private void OnEnable()
        {
            // The level is read only when enabled, so later level changes take effect on the next
            // enable.
            this.level = gCon.inst.weaponSelector.level[this.weaponNumber];
        }
        private void OnDisable()
        {
            barrierTr.gameObject.SetActive(false);
            isBarrier = false;
        }
        private int multi;
        void Update()
        {
            //バリア使用中か
            if (gCon.inst.CheckFire(weaponNumber))
            {
                // At 60 fps, level 3 with double fire costs 1/60 × 3 × 2 = 0.1 gauge per frame.
                if (gCon.inst.isDoubleFire())
                {
                    multi = 2;
                }
                else
                {
                    multi = 1;
                }
                //バリアが使用不能か、ゲージが足りない
                if (gCon.inst.weaponSelector.canUse[weaponNumber] == false || !gCon.inst.rc.UseGauge(Time.deltaTime * level * multi))
                {
                    //バリア消す
                    DeactiveBarrier();
                    //使用不能音を出す
                    gCon.inst.soundPool.Spawn(gCon.inst.uiSound2, Vector3.zero, Quaternion.identity);
                    return;
                }
                //バリアを出す
                // Also shown again when the gauge comes back while the button is still held.
                if (gCon.inst.CheckFireDown(weaponNumber) || !isBarrier)
                {
                    barrierTr.gameObject.SetActive(true);
                    barrierTr.localScale = Vector3.one;
                    // Kills any running shrink tween before growing again.
                    barrierTr.DOKill();
                    barrierTr.DOScale(1.5f, 0.3f);
                }
                // Set on every frame the barrier is held; this class never clears it.
                gCon.inst.playerMove.otherSlow = true;
                isBarrier = true;
            }
            else
            {
                //バリア消す
                DeactiveBarrier();
            }
        }
        //バリア消す
        private void DeactiveBarrier()
        {
            if (barrierTr.gameObject.activeSelf)
            {
                // The first call after release starts the shrink; later calls, with isBarrier now
                // false, deactivate the object once its scale has reached about 0.
                if (isBarrier)
                {
                    barrierTr.DOKill();
                    barrierTr.DOScale(0f, 0.3f);
                }
                else if (Mathf.Approximately(barrierTr.localScale.x, 0))
                {
                    barrierTr.gameObject.SetActive(false);
                }
            }
            isBarrier = false;
        }
        //ダメージを減らす
        public bool DoGuard(float damage)
        {
            if (!gameObject.activeSelf)
                return false;
            //バリアが使用中でないとき
            if (!isBarrier)
                return false;
            //ダメージはバリアの強さで割る
            damage /= level;

            // The gauge cost is damage divided by level, halved under double fire: 30 damage at
            // level 3 costs 10, or 5 with double fire.
            if (gCon.inst.isDoubleFire())
            {
                damage /= 2;
            }

            //音を出す
            gCon.inst.BarrierSound();
            //ゲージを減らす 成功したか
            if (gCon.inst.rc.UseGauge(damage))
                return true;
            //失敗した
            else
                //回避不能
                gCon.inst.rc.evade = 0;
            return false;
        }
    }
}
