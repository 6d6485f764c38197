/*
 * A pooled projectile whose health is healthMax times the level of weapon slot 6, and whose colour
 * tracks the fraction of health left. On spawn it resets health and colour, moves 2 units along z
 * over 0.1 s, then stretches to scale (3, 1, 1) over 0.2 s. Particle hits are turned into damage
 * by gCon.inst.ReceiveParticleDamage; at zero health it emits an effect and returns to bulletPool.
 * The death flag lets Death or DoDespawn despawn it just once per spawn.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PathologicalGames;
using ParticleBulletSystem;

namespace MyGame
{
	public class AntiPhaser : MonoBehaviour, DamageMessage, SpawnMessage, DeSpawnMessage
	{
		public float healthMax;
		[HideInInspector]
		public float health;
		public Transform tr;
		public ColorChanger colorChanger;
		
		List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();
		
		bool death;
		/// <summary>
		/// Frame of the last colour update; hits after the first in one frame change health but not
		/// the colour.
		/// </summary>
		int last;
		
		void Reset(){
			tr = transform;
		}
		
		public void OnSpawned(){
			// Health scales with the upgrade level, e.g. healthMax 100 at level 3 gives 300.
			health = healthMax * gCon.inst.weaponSelector.level[6];
			ChangeColor();
			// hogeVec is a shared scratch vector, so each Set must be consumed before the next
			// one.
			gCon.inst.hogeVec.Set(0.5f, 0.5f, 2f);
			tr.localScale = gCon.inst.hogeVec;
			death = false;
			tr.DOMoveZ(tr.localPosition.z+2f, 0.1f).SetEase(Ease.Linear);
			gCon.inst.hogeVec.Set(3f, 1f, 1f);
			tr.DOScale(gCon.inst.hogeVec, 0.2f).SetEase(Ease.Linear).SetDelay(0.1f);
		}
		
		public void OnDespawned(){
			StopAllCoroutines();
			// Pending move and scale tweens are stopped so they cannot act on the pooled instance
			// after it is reused.
			tr.DOKill();
		}
		
		void ChangeColor(){
			if(last == Time.frameCount){
				return;
			}
			last = Time.frameCount;
			colorChanger.ChangeColor(health / healthMax);
		}
		
		public void Damage(float damage){
			if(death){
				return;
			}
			health -= damage;
			ChangeColor();
			if(health <= 0f && !death){
				Death();
			}
		}
		
		void Death(){
			if(death){
				return;
			}
			death = true;
			ParticleManager.manager.Emit(1, 1, tr.localPosition);
			gCon.inst.bulletPool.Despawn(tr);
			
		}
		
		public void DoDespawn(){
			if(death){
				return;
			}
			death = true;
			gCon.inst.bulletPool.Despawn(tr);
		}
		
		void OnParticleCollision(GameObject other){
			Damage(gCon.inst.ReceiveParticleDamage(this.gameObject, other, collisionEvents));
		}
	}
}
