/*
 * Makes particles follow transforms for a limited time. Each added transform gets a lifetime that
 * counts down every frame. While the lifetime is above 0.2 seconds, its particle follows the
 * transform and carries that remaining lifetime. Adding a transform again resets its lifetime, and
 * a new transform gets one particle emitted through ParticleManager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ParticleBulletSystem
{
    public class particlePaster_LifeTime : MonoBehaviour
    {
        [Tooltip("This ParticleSystem is not used for other purposes\tこのParticleSystemは,他の用途に使えません")]
        public ParticleSystem particle;

        ParticleSystem.Particle[] particles;
        [HideInInspector]
        public List<Transform> others = new List<Transform>();
        List<float> lifeTime = new List<float>();

        // Use this for initialization
        void Start()
        {
            if (particle == null)
            {
                particle = GetComponent<ParticleSystem>();
            }
            if (particle == null)
            {
                particle = gameObject.AddComponent<ParticleSystem>();
            }
            particles = new ParticleSystem.Particle[particle.main.maxParticles];
        }

        private void LateUpdate()
        {
            int iMax;
            //粒子の寿命を減らす
            for (int i = 0; i < lifeTime.Count; i++)
            {
                lifeTime[i] -= Time.deltaTime;
            }
            iMax = particle.GetParticles(particles);
            //寿命が0なら削除,0以上なら表示
            for (int i = 0; i < others.Count; i++)
            {
                // Entries at 0.2 seconds or less leave both lists, and i steps back because later
                // entries shift down.
                if (lifeTime[i] <= 0.2f)
                {
                    others.Remove(others[i]);
                    lifeTime.Remove(lifeTime[i]);
                    i--;
                }
                else if (i < iMax)
                {
                    // Only slots that have a live particle are written, and remainingLifetime
                    // mirrors the countdown.
                    particles[i].position = others[i].position;
                    particles[i].remainingLifetime = lifeTime[i];
                }
            }
            // Writing back iMax particles keeps the count the system already had.
            particle.SetParticles(particles, iMax);
        }

        public void Add(Transform tr)
        {
            if (others.Contains(tr))
            {
                int i = others.IndexOf(tr);
                // startLifetimeMultiplier is the main module's start lifetime, so a repeated Add
                // restarts the full countdown.
                lifeTime[i] = particle.main.startLifetimeMultiplier;
            }
            else
            {
                others.Add(tr);
                lifeTime.Add(particle.main.startLifetimeMultiplier);
                // The new entry gets one particle, emitted with the transform and the system's
                // start size.
                ParticleManager.manager.Emit_OneShot(particle, tr,0,particle.main.startSizeMultiplier);
            }
        }

        public void Remove(Transform tr)
        {
            if (others.Contains(tr))
            {
                // The index is taken before removal so the matching lifeTime entry is dropped too.
                int i = others.IndexOf(tr);
                others.Remove(tr);
                lifeTime.RemoveAt(i);
            }
        }
    }
}
