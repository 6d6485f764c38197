/*
 * While fire is held for weapon slot 1, it fires a volley every `wait` seconds. In each volley
 * every gun aims at the nearest enemy on its own side of the player, or straight ahead if there is
 * none, and spawns a bullet. Damage is the default times the weapon level and is set again on each
 * enable. In double fire, each bullet is sent the value 2 through FloatMessage. Fields double as
 * per-frame scratch values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame
{
	public class AutoAim : MonoBehaviour
	{
		public int weaponNumber = 1;
		public float speed = 40f;
		public float wait = 0.05f;
		public Transform player;
		public float damage = 10f;
		public GameObject prefab;
		public Transform[] gun;
		
		float defaultDamage; //初期値
		Transform tr;
		float time;
		Transform targetTr; //ロックオン対象のtr
		
		Transform bestTarget; //ベスト敵
		float closestDistanceSqr;
		Vector3 currentPosition;
		Vector3 directionToTarget;
		float dSqrToTarget;
		
		List<Transform> targets;
		bool doubleFire;
		float requireTime;
		Transform spawned;
		
		float limitX;
		int nowGun;
		
		void Awake(){
			tr = transform;
			targets = new List<Transform>();
			defaultDamage = damage;
		}
		
		void OnEnable(){
			// Scaling from defaultDamage keeps repeated enables from compounding, e.g. 10 at level
			// 2 is always 20.
			damage = defaultDamage * gCon.inst.weaponSelector.level[weaponNumber];
		}
		
		void Update(){
			// Nothing fires while paused or while the weapon-select button is held.
			if(Time.timeScale == 0f || Input.GetButton("WeaponSelect")){
				return;
			}
			if(gCon.inst.CheckFire(weaponNumber) && time < Time.time){
				doubleFire = gCon.inst.isDoubleFire();
				tr.localPosition = player.localPosition;
				tr.localRotation = player.localRotation;
				
				for(int a=0; a<gun.Length; a++){
					// A gun with positive local x takes targets from the right side, any other gun
					// from the left.
					GetTargetList(gun[a].localPosition.x > 0f);
					targetTr = GetClosestEnemy(targets.ToArray(), gun[a]);
					if(targetTr){
						gun[a].LookAt(targetTr);
					}else{
						
						// No target means aiming along world forward.
						gun[a].rotation = Quaternion.LookRotation(Vector3.forward);
					}
					spawned = gCon.inst.bulletPool.Spawn(prefab, gun[a].position, gun[a].rotation);
					if(doubleFire){
						ExecuteEvents.Execute<FloatMessage>(spawned.gameObject, null, (recieveTarget, y) => { recieveTarget.ReceiveFloat(2f); });
					}
				}
				
				// Sets the cooldown; wait 0.05 allows up to 20 volleys per second.
				time = Time.time + wait;
			}
		}
		
		/// <summary>
		/// A linear scan on squared distance, so no square roots are taken; an empty array returns
		/// null.
		/// </summary>
		Transform GetClosestEnemy(Transform[] enemies, Transform t){
			bestTarget = null;
			closestDistanceSqr = Mathf.Infinity;
			currentPosition = t.position;
			for(int a=0;a<enemies.Length;a++){
				directionToTarget = enemies[a].position - currentPosition;
				dSqrToTarget = directionToTarget.sqrMagnitude;
				if(dSqrToTarget < closestDistanceSqr){
					closestDistanceSqr = dSqrToTarget;
					bestTarget = enemies[a];
				}
			}
			return bestTarget;
		}
		
		/// <summary>
		/// The two sides overlap by 2 units: with tr at x 0, an enemy at x 0.5 passes both x &gt;
		/// -1 and x &lt; 1, so guns on either side may pick it.
		/// </summary>
		void GetTargetList(bool right){
			
			targets.Clear();
			if(right){
				limitX = tr.position.x - 1f;
				for(int a=0;a<gCon.inst.enemies.Count;a++){
					if(gCon.inst.enemies[a].position.x > limitX){
						targets.Add(gCon.inst.enemies[a]);
					}
				}
			}else{
				limitX = tr.position.x + 1f;
				for(int a=0;a<gCon.inst.enemies.Count;a++){
					if(gCon.inst.enemies[a].position.x < limitX){
						targets.Add(gCon.inst.enemies[a]);
					}
				}
			}
		}
		
		/// <summary>
		/// nowGun persists between calls, so guns are used round-robin, wrapping to 0 past the
		/// last.
		/// </summary>
		void FireAllEnemy(Transform[] enemies){
			for(int a=0;a<enemies.Length;a++){
				gun[nowGun].LookAt(enemies[a].position);
				gCon.inst.bulletPool.Spawn(prefab, gun[nowGun].position, gun[nowGun].rotation);
				nowGun++;
				if(nowGun >= gun.Length){
					nowGun = 0;
				}
			}
		}
	}
}
