/*
 * Launches one missile on each press and on each release of weapon 3's fire input, provided the
 * weapon can be used and gCon.inst.UseItem accepts an amount equal to the weapon level. Missiles
 * come from the spawner transforms in turn, each offset one unit along its spawner's forward axis.
 */
using UnityEngine;

namespace MyGame
{
    public class MissileWeapon : MonoBehaviour
    {
        //ミサイルプレハブ
        public GameObject prefab;
        //ミサイル発射位置
        public Transform[] spawner;
        //トランスフォーム
        private Transform tr;
        //発射音
        public GameObject fireSound;

        void Start()
        {
            tr = transform;
        }

        void Update()
        {
            if (Time.timeScale == 0)
                return;
            if (Input.GetButton("WeaponSelect"))
                return;
            //キー入力あり
            if (gCon.inst.CheckFireDown(3) || gCon.inst.CheckFireUp(3))
            {
                //ミサイルが使用不能か、アイテム使用に失敗
                if (gCon.inst.weaponSelector.canUse[3] == false || !gCon.inst.UseItem((uint)gCon.inst.weaponSelector.level[3]))
                    return;
                //射撃音
                gCon.inst.soundPool.Spawn(fireSound, Vector3.zero, Quaternion.identity);
                //座標変更
                tr.localPosition = gCon.inst.playerTr.localPosition;
                tr.localRotation = gCon.inst.playerTr.localRotation;
                gCon.inst.bulletPool.Spawn(prefab, spawner[num].position + spawner[num].forward, spawner[num].rotation);
                // Round-robin index wraps to 0 after the last spawner.
                num++;
                if (num >= spawner.Length)
                    num = 0;
            }
        }
        //次に使う発射位置の番号
        int num;
    }
}
