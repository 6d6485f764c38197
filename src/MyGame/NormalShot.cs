/*
 * Main gun: while Fire1 is held and the cooldown has passed, it spawns one bullet per gun of the
 * current power level, pointed along the player's forward, as long as the pool has room under that
 * level's ammo limit. PowerUp raises the level until the last entry of param and then turns
 * further pickups into score; Death lowers it by one, stopping at 0.
 */
using UnityEngine;

namespace MyGame
{
    [System.Serializable]
    public class NormalShotParameter
    {
        //トランスフォーム
        public Transform[] guns;
        //ゲームステージにいる弾の数のリミット
        public int ammoCount = 5;
        //弾の強さ
        public float damage = 10.0f;
    }
    public class NormalShot : MonoBehaviour
    {
        //パラメータ配列
        public NormalShotParameter[] param;
        // 射撃間隔
        public float wait = 0.05f;
        //現在の強さの段階
        public int power = 0;
        //射撃する武器の番号
        public int weaponNumber;
        //弾のプレハブ
        public GameObject prefab;
        //射撃音のプレハブ
        public GameObject sound;
        //over powerの回数
        public int over;
        //次に射撃できる時刻
        private float time;
        //射撃位置の補正
        private Vector3 pos;
        //トランスフォーム
        private Transform tr;
        void Start()
        {
            tr = transform;
        }

        void Update()
        {
            if (Time.timeScale == 0)
                return;
            //もしまだ射撃が許可しない時、弾のリミットをこえるだったら、射撃しない
            if (time < Time.time && Input.GetButton("Fire1"))
            {
                //位置の補正
                pos = gCon.inst.playerTr.localPosition;
                tr.localPosition = pos;
                tr.localRotation = gCon.inst.playerTr.localRotation;
                // Checked before spawning the whole volley: with ammoCount 5 and 3 guns, firing
                // needs at most 2 bullets spawned, so the count stays at 5 or below after this
                // volley.
                if (gCon.inst.bulletPool.GetPrefabPool(prefab).spawned.Count < param[power].ammoCount - (param[power].guns.Length - 1))
                {
                    for (int i = 0; i < param[power].guns.Length; i++)
                    {
                        gCon.inst.bulletPool.Spawn(prefab, param[power].guns[i].position, Quaternion.LookRotation(tr.forward));
                    }
                }
                // The cooldown restarts even when the ammo limit blocked the volley.
                time = Time.time + wait;
            }
        }
        //強くアップさん
        public void PowerUp()
        {
            //強さがステージの数を超えられない、達したら、overで稼ぐ
            if (power + 1 < param.Length)
            {
                power++;
            }
            else
            {
                over++;
                // over stays within 1 to 16, so each overflow pickup scores 5000 times its count,
                // capped at 80000; the third one gives 15000.
                over = Mathf.Clamp(over, 1, 16);
                //スコアをゲットする
                gCon.inst.GetScore(gCon.inst.playerTr.localPosition, (uint)(5000 * over), over);
            }
            gCon.inst.soundPool.Spawn(gCon.inst.uiSound3, gCon.inst.playerTr.localPosition, Quaternion.identity);
        }
        //射撃強さゲットする
        public float GetPower()
        {
            return param[power].damage;
        }
        //プレイヤーが被弾する
        public void Death()
        {
            power--;
            if (power <= 0)
            {
                power = 0;
            }
        }
    }
}
