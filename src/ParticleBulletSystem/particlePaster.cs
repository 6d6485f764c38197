/*
 * Makes the particles of one ParticleSystem track a list of transforms. Each LateUpdate emits
 * enough particles to match the list, then moves particle i onto others[i]. Add and Remove keep
 * others and go in step so their indices match. With autoRemove, a coroutine drops entries whose
 * object went inactive, once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ParticleBulletSystem
{
    public class particlePaster : MonoBehaviour
    {
        [Tooltip("This ParticleSystem is not used for other purposes\tこのParticleSystemは,他の用途に使えません")]
        public ParticleSystem particle;
        [Tooltip("deactivate object is remove from list\t非アクティブなオブジェクトを削除します")]
        public bool autoRemove;

        ParticleSystem.Particle[] particles;
        [HideInInspector]
        public List<Transform> others=new List<Transform>();
        List<GameObject> go = new List<GameObject>();

        // Use this for initialization
        void Start()
        {
            if (autoRemove)
            {
                StartCoroutine(AutoRemove());
            }
            if (particle == null)
            {
                // The fallbacks use a ParticleSystem on this object, and add one when none exists.
                particle = GetComponent<ParticleSystem>();
            }
            if (particle == null)
            {
                particle = gameObject.AddComponent<ParticleSystem>();
            }
            // The buffer is sized to maxParticles, so GetParticles never returns more than that,
            // and transforms past that count get no particle.
            particles = new ParticleSystem.Particle[particle.main.maxParticles];
        }

        private void LateUpdate()
        {
            var iMax = particle.GetParticles(particles);
            // When there are more particles than transforms, n is negative, the loop does nothing
            // and the extra particles are left unmoved.
            int n = others.Count - iMax;//足りてない分
            //足りていない分のパーティクルを生成する
            for (int i = 0; i < n; i++)
            {
                particle.Emit(1);
            }
            // The particles are read again so the ones just emitted are included.
            iMax = particle.GetParticles(particles);
            for (int i = 0; i < others.Count && i < iMax; i++)
            {
                // Particle i follows others[i], so list order decides which particle belongs to
                // which object. Objects past the live particles wait for room.
                particles[i].position = others[i].position;
            }
            particle.SetParticles(particles, iMax);
        }

        public void Add(Transform tr)
        {
            // Duplicates are skipped, so each transform owns exactly one list slot.
            if (!others.Contains(tr))
            {
                others.Add(tr);
                go.Add(tr.gameObject);
            }
        }

        public void Remove(Transform tr)
        {
            if (others.Contains(tr))
            {
                others.Remove(tr);
                go.Remove(tr.gameObject);
            }
        }

        IEnumerator AutoRemove()
        {
            while (true)
            {
                for (int i = 0; i < others.Count; i++)
                {
                    // go[i] is checked by index, which relies on Add and Remove keeping go and
                    // others in the same order.
                    if (!go[i].activeSelf)
                    {
                        Remove(others[i]);
                        // Removal shifts later entries down, so i steps back to check the same
                        // slot again.
                        i--;
                    }
                }
                yield return null;
            }
        }
    }
}
