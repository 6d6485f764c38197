/*
 * Fires a lightning bolt from gCon.inst.bulletPool when a fire button goes down or up while that
 * button's slot is set to this weapon. Slot 1 of the weapon selector must be usable, and UseItem
 * must accept the cost in item. The bolt appears 20 units toward -z from a random enemy, or at a
 * random spot if there are no enemies.
 */
using UnityEngine;
namespace MyGame
{
    public class LightningBoltWeapon : MonoBehaviour
    {
        public uint item = 5;
        public float power = 300;
        public GameObject prefab;
        Transform tr;
        int overCount;

        void Start()
        {
            tr = transform;
            gCon.inst.lightningBolt = this;
        }

        void Update()
        {
            if(Time.timeScale ==0)
            {
                return;
            }
            if (Input.GetButton("WeaponSelect"))
            {
                return;
            }
            // && binds tighter than ||, so this is four alternatives: a press or a release of
            // Fire1 or Fire2, each gated by its nowFire value being 1.
            if (gCon.inst.nowFire1 == 1 && Input.GetButtonDown("Fire1") ||
                gCon.inst.nowFire2 == 1 && Input.GetButtonDown("Fire2") ||
                gCon.inst.nowFire1 == 1 && Input.GetButtonUp("Fire1") ||
                gCon.inst.nowFire2 == 1 && Input.GetButtonUp("Fire2"))
            {
                if(!gCon.inst.weaponSelector.canUse[1])
                {
                    return;
                }
                if (!gCon.inst.UseItem(item))
                {
                    return;
                }

                tr.localPosition = gCon.inst.playerTr.localPosition;
                tr.localRotation = gCon.inst.playerTr.localRotation;
                if (gCon.inst.enemies.Count > 0)
                {
                    gCon.inst.bulletPool.Spawn(prefab, gCon.inst.enemies[Random.Range(0, gCon.inst.enemies.Count)].position - (Vector3.forward * 20), Quaternion.identity);
                }
                else
                {
                    // Integer Random.Range excludes the maximum, so x is -5 to 4 and z is -5 to
                    // -1.
                    gCon.inst.hogeVec.Set(Random.Range(-5,5),0, Random.Range(-5,0));
                    gCon.inst.bulletPool.Spawn(prefab, gCon.inst.hogeVec, Quaternion.identity);
                }
            }
        }

        public void Death()
        {
        }

    }

}
