/*
 * Each unpaused frame, if fire for weapon slot 6 is pressed and the gauge pays 5 times that
 * weapon's level, it moves one unit in front of the player and spawns the projectile prefab and a
 * sound there from pools.
 */
using UnityEngine;
using DG.Tweening;

namespace MyGame
{
	public class AntiPhaserWeapon : MonoBehaviour
	{
		public int weaponNumber = 6;
		public GameObject prefab;
		public GameObject sound;
		Transform tr;
		
		void Start(){
			tr = transform;
		}
		
		void Update(){
			if(Time.timeScale == 0f){
				return;
			}
			if(gCon.inst.CheckFireDown(weaponNumber) && gCon.inst.UseGauge(5 * gCon.inst.weaponSelector.level[weaponNumber])){
				tr.localPosition = gCon.inst.playerTr.localPosition + Vector3.forward;
				gCon.inst.bulletPool.Spawn(prefab, tr.localPosition, Quaternion.identity);
				gCon.inst.soundPool.Spawn(sound, tr.localPosition, Quaternion.identity);
			}
		}
	}
}
