/*
 * Kills every part-th particle among the first (count minus limit) once the count goes over limit.
 * It turns its object off when rankLimit is positive and rank has reached it.
 */
using UnityEngine;
namespace MyGame
{
	public class ParticleCountLimitter : MonoBehaviour
	{
		public ParticleSystem par;
		public int limit;
		public int part = 10;
		public int rankLimit;
		
		int length;
		public ParticleSystem.Particle[] particles;
		ParticleSystem.Particle p;
		
		void Reset(){
			par = GetComponent<ParticleSystem>();
		}
		
		void Start()
		{
			if(!par){
				par = GetComponent<ParticleSystem>();
			}
			// A step of zero or less would never move the thinning loop forward.
			if(part <= 0){
				part = 2;
			}
			// Sized once to maxParticles so GetParticles can hold the whole system.
			particles = new ParticleSystem.Particle[par.main.maxParticles];
		}
		
		void Update(){
			if(rankLimit > 0 && rankLimit <= gCon.inst.rank){
				gameObject.SetActive(false);
			}
			
			length = par.GetParticles(particles);
			if(par.particleCount <= limit){
				return;
			}
			// E.g. limit 100, 150 alive, part 10: indices 0, 10, 20, 30, 40 are killed.
			for(int a=0;a<length - limit;a+=part){
				particles[a].remainingLifetime = 0f;
			}
			par.SetParticles(particles, length);
		}
	}
}
