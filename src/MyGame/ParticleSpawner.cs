/*
 * Turns particles into pooled objects. Each LateUpdate handles up to 50 particles, or 10 when more
 * than 500 exist. Each one spawns the prefab from the named pool at the particle's position and
 * rotation. It passes twice the velocity and the angular velocity through PRecieveMessage, then
 * kills the particle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PathologicalGames;
using MyGame;
using ParticleBulletSystem;

namespace MyGame
{
	public class ParticleSpawner : MonoBehaviour
	{
		public GameObject prefab;
		public ParticleSystem thisParticle;
		public string pool;
		int num;
		int length;
		ParticleSystem.Particle[] pars;
		ParticleSystem.Particle p;
		GameObject go;
		int hoge;
		void Start(){
			num = ParticleManager.manager.GetNumber(thisParticle);
		}
		
		void LateUpdate(){
			if(thisParticle.particleCount == 0){
				return;
			}
			pars = ParticleManager.manager.particles[num];
			length = thisParticle.GetParticles(pars);
			// E.g. 600 particles gives 10 conversions this frame, 200 gives 50.
			if(length > 500){
				hoge = 10;
			}else{
				hoge = 50;
			}
			for(int a=0;a<Mathf.Min(length,hoge);a++){
				p = pars[a];
				go = PoolManager.Pools[pool].Spawn(prefab, p.position, Quaternion.Euler(p.rotation3D)).gameObject;
				Debug.Log(p.position);
				// ExecuteEvents.Execute runs at once, so the lambda reads the current p.
				ExecuteEvents.Execute<PRecieveMessage>(go, null, (recieveTarget, y) => { recieveTarget.SetVelocity(p.velocity * 2f, p.angularVelocity3D); } );
				// The particle has become the object, so it is removed.
				pars[a].remainingLifetime = 0f;
			}
			thisParticle.SetParticles(pars, length);
		}
	}
	
}
