/*
 * Each LateUpdate mirrors par's live particles onto par2 through the buffer
 * ParticleManager.manager keeps for par, found once in Start.
 */
using UnityEngine;

namespace MyGame
{
    public class GreenSpark : MonoBehaviour
    {
        public ParticleSystem par;
        public ParticleSystem par2;

        ParticleSystem.Particle[] pars;
        ParticleSystem.Particle[] pars2;
        int num;
        int length;

        private void Start()
        {
            num = ParticleBulletSystem.ParticleManager.manager.GetNumber(par);
        }

        private void LateUpdate()
        {
            SetRotation();
        }

        private void SetRotation()
        {
            pars = ParticleBulletSystem.ParticleManager.manager.particles[num];
            // Both names point to one array, so par2 receives exactly what GetParticles just
            // wrote.
            pars2 = pars;
            length = par.GetParticles(pars);
            par2.SetParticles(pars2, length);
        }
    }

}
