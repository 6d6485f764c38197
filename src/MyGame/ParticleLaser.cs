/*
 * Treats each particle as a segment reaching lengthScale back along its velocity, with the length
 * read from the renderer each frame. One linecast on the graze layer counts grazes against
 * grazeCollider. A second on `layer` damages the player by power when it hits the player collider,
 * and kills the particle on any hit. All grazes in a frame become one Graze call and one sound,
 * and the particles are written back.
 */
using System.Collections.Generic;
using UnityEngine;
using ParticleBulletSystem;

namespace MyGame
{
	public class ParticleLaser : MonoBehaviour
	{
		public ParticleSystem par;
		public LayerMask layer;
		List<ParticleCollisionEvent> collisionEvents;
		public Collider playerCollider;
		public Collider grazeCollider;
		public float lengthScale = 2f;
		public int hitEmitCount = 10;
		public ParticleSystem hitParticle;
		
		PlayerHealth ph;
		public int reflectNum;
		Vector3 pos;
		Vector3 vec;
		int length;
		RaycastHit hit;
		ParticleSystem.Particle[] pars;
		int num;
		float power;
		Vector3 nor;
		Vector3 lastNor;
		Vector3 lastVec;
		float sqr;
		float lastSqr;
		int grazeCount;
		
		ParticleSystem.Particle p;
		ParticleSystem.EmitParams param;
		ParticleSystemRenderer psr;
		
		void Reset(){
			par = GetComponent<ParticleSystem>();
		}
		
		void Start(){
			collisionEvents = new List<ParticleCollisionEvent>();
			ph = gCon.inst.playerHealth;
			num = ParticleManager.manager.GetNumber(par);
			power = ParticleManager.manager.GetPower(par);
			psr = GetComponent<ParticleSystemRenderer>();
		}
		
		void LateUpdate()
		{
			if(Time.timeScale == 0f){
				return;
			}
			// The inspector value is overwritten every frame; retro mode uses a tenth of it.
			lengthScale = psr.lengthScale;
			if(gCon.inst.retro){
				lengthScale /= 10f;
			}
		
			// Clearing the cache makes the first particle normalize its velocity.
			lastSqr = 0f;
			pars = ParticleManager.manager.particles[num];
			length = par.GetParticles(pars);
			for(int a=0;a<length;a++){
				pos = pars[a].position;
				vec = pars[a].velocity;
				sqr = vec.sqrMagnitude;
				// Particles whose velocity equals the previous one's reuse its direction
				// instead of normalizing again.
				if(lastSqr == sqr && lastVec == vec){
					nor = lastNor;
				}else{
					nor = vec.normalized;
					lastNor = nor;
					lastSqr = sqr;
					lastVec = vec;
				}
				
				// A hit alone is not enough; it counts only when the hit collider is
				// grazeCollider.
				if(Physics.Linecast(pos - nor*lengthScale, pos, out hit, gCon.inst.grazeLayer)){
					if(hit.collider == grazeCollider){
						ParticleManager.manager.Emit(28, 10, pos);
						grazeCount++;
					}
				}
				if(Physics.Linecast(pos - nor*lengthScale, pos, out hit, layer)){
					if(hit.collider == gCon.inst.playerCollider){
						gCon.inst.playerHealth.Damage(power);
					}
					
					// Any hit on `layer` ends the particle, whether or not it was the player.
					pars[a].remainingLifetime = 0f;
					
					// The hit burst is shown only while bulletHellCount is below 1.
					if(gCon.inst.bulletHellCount < 1){
						ParticleManager.manager.Emit(hitParticle, 50, pos);
					}
				}
			}
			
			if(grazeCount > 0){
				// E.g. power 2, deltaTime 0.02, rank 3 and 5 grazes give 0.6.
				gCon.inst.Graze(power * Time.deltaTime * gCon.inst.rank * grazeCount);
				gCon.inst.soundPool.Spawn(gCon.inst.metalHitSound, gCon.inst.playerTr.localPosition, Quaternion.identity);
				grazeCount = 0;
			}
			par.SetParticles(pars, length);
		}
	}
}
