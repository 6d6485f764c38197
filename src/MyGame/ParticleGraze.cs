/*
 * Handles trigger events of this particle system. Each callback first handles particles inside the
 * trigger, then those that just entered. Both emit effect 28 at each particle and pass the count
 * to gCon.inst.Graze. Inside particles emit 3 each, and only while there are fewer than 10
 * enemies. Entering particles emit the system's power and also play the graze sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ParticleBulletSystem;

namespace MyGame
{
	public class ParticleGraze : MonoBehaviour
	{
		int num;
		ParticleSystem par;
		float power;
		int length;
		List<ParticleSystem.Particle> particleList = new List<ParticleSystem.Particle>();
		ParticleSystem.Particle p;
		
		ParticleSystem.EmitParams param;
		int count;
		void Start(){
			par = GetComponent<ParticleSystem>();
			num = ParticleManager.manager.GetNumber(par);
			power = ParticleManager.manager.GetPower(num);
			param = ParticleManager.manager.emitParamsDefault;
		}
		void OnParticleTrigger(){
			Inside();
			Enter();
		}
		
		void Inside(){
			// particleList and count are reused, so Enter's query replaces this result.
			count = ParticlePhysicsExtensions.GetTriggerParticles(par, ParticleSystemTriggerEventType.Inside, particleList);
			// Inside grazing stops while paused; Enter has no such check.
			if(count <= 0 || Time.timeScale == 0f){
				return;
			}
			if(gCon.inst.enemies.Count < 10){
				for(int a=0;a<count;a++){
					ParticleManager.manager.Emit(28, 3, particleList[a].position);
				}
			}
			gCon.inst.Graze(count);
		}
		
		void Enter(){
			count = ParticlePhysicsExtensions.GetTriggerParticles(par, ParticleSystemTriggerEventType.Enter, particleList);
			if(count <= 0){
				return;
			}
			for(int a=0;a<count;a++){
				ParticleManager.manager.Emit(28, (int)power, particleList[a].position);
			}
			gCon.inst.GrazeSound(gCon.inst.playerTr.localPosition);
			gCon.inst.Graze(count);
		}
	}
}
