/*
 * Every LateUpdate it reads the particles into a buffer from ParticleManager. Each particle past z
 * 10 is killed and a copy is emitted in afterPar, then the particles are written back.
 */
using UnityEngine;
using ParticleBulletSystem;

namespace MyGame
{
	public class ParticleCollisionOptimizer : MonoBehaviour
	{
		int num;
		int length;
		ParticleSystem par;
		ParticleSystem.Particle[] pars;
		public ParticleSystem afterPar;
		
		float delta;
		Vector3 pos;
		ParticleSystem.Particle hogeP;
		
		void Start(){
			par = GetComponent<ParticleSystem>();
			num = ParticleManager.manager.GetNumber(par);
		}
		void LateUpdate(){
			pars = ParticleManager.manager.particles[num];
			length = par.GetParticles(pars);
			if(length == 0){
				return;
			}
			delta = Time.deltaTime;
			for(int a=0;a<length;a++){
				hogeP = pars[a];
				pos = hogeP.position;
				if(pos.z > 10f){
					pars[a].remainingLifetime = 0f;
					afterPar.Emit(hogeP);
				}
			}
			// Without this write-back the zeroed lifetimes would not take effect.
			par.SetParticles(pars, length);
		}
	}
}
