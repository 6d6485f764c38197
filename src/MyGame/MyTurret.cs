/*
 * Start begins an endless cycle of two one-second phases. First the head turns toward the player
 * at a rate of 3 times deltaTime. Then it turns more slowly while each gun emits a one-shot bullet
 * pattern and a vulcan sound, repeating after each wfs002 wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ParticleBulletSystem;

namespace MyGame
{
	public class MyTurret : MonoBehaviour
	{
		public Transform[] gun;
		public Transform head;
		
		Vector3 hoge;
		float f;
		Transform tr;
		
		void Start(){
			tr = transform;
			StartCoroutine(Red());
		}
		
		void Update(){
		}
		
		IEnumerator Red(){
			while(true){
			f = Time.time + 1f;
			while(f > Time.time){
				hoge = gCon.inst.playerTr.localPosition;
				// Flattening the target to the head's height keeps the turn horizontal.
				hoge.y = head.position.y;
				head.rotation = Quaternion.Lerp(head.rotation, Quaternion.LookRotation(hoge-head.position, Vector3.up), Time.deltaTime * 3f);
				yield return null;
			}
			f = Time.time + 1f;
			while(f > Time.time){
				hoge = gCon.inst.playerTr.localPosition;
				hoge.y = head.position.y;
				head.rotation = Quaternion.Lerp(head.rotation, Quaternion.LookRotation(hoge-head.position, Vector3.up), Time.deltaTime);
				for(int a=0;a<gun.Length;a++){
					ParticleManager.manager.Emit_OneShot(5, gun[a], 60f, 0.3f);
					gCon.inst.VulcanSound1(gun[a].position);
				}
				// The number of volleys per phase depends on the length of this shared wait.
				yield return gCon.inst.wfs002;
			}}
		}
	}
}
