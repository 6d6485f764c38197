/*
 * Turns every live particle of a ParticleSystem into a pooled enemy each LateUpdate. The enemy
 * takes the particle's position, rotation and angular velocity, and its velocity is scaled by
 * rank.
 */
using UnityEngine;

namespace MyGame
{
    public class AsteroidSpawner : MonoBehaviour
    {
        public GameObject prefab;
        public ParticleSystem thisParticle;

        int num;
        ParticleSystem par;
        ParticleSystem.Particle[] pars;
        ParticleSystem.Particle p;
        Rigidbody rb;
        // Start is called before the first frame update
        void Start()
        {
            par = thisParticle;
            // num is looked up once and picks this system's buffer from ParticleManager.particles,
            // which LateUpdate reuses.
            num = ParticleBulletSystem.ParticleManager.manager.GetNumber(par);
        }

        // Update is called once per frame
        void LateUpdate()
        {
            if (thisParticle.particleCount == 0) return;
            pars = ParticleBulletSystem.ParticleManager.manager.particles[num];
            length = par.GetParticles(pars);
            for (int j = 0; j < length; j++)
            {
                p = pars[j];
                rb = gCon.inst.enemyPool.Spawn(prefab, p.position, Quaternion.Euler(p.rotation3D)).GetComponent<Rigidbody>();
                rb.velocity = p.velocity * gCon.inst.rank;
                rb.angularVelocity = p.angularVelocity3D;
                // Zero remaining lifetime, written back by SetParticles, removes the particle so
                // it does not spawn again next frame.
                pars[j].remainingLifetime = 0;
            }
            par.SetParticles(pars, length);

        }
        int length;
    }
}
