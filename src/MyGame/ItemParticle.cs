/*
 * Runs an item particle system through the shared buffer ParticleManager.manager.particles[num].
 * Each LateUpdate it culls particles that fell below gCon.inst.zMin - 1, mirrors par onto par2,
 * and, when homing is set, bends velocities toward the player. Every step reads the buffer with
 * GetParticles and writes it back with SetParticles, so each step sees the previous step's result.
 * Particles caught inside the trigger are killed and re-emitted one for one on
 * manager.particle[26].
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyGame
{
    public class ItemParticle : MonoBehaviour
    {
        public int num = 7;
        public bool homing;
        public ParticleSystem par;
        public ParticleSystem par2;
        List<ParticleSystem.Particle> inside = new List<ParticleSystem.Particle>();
        public int num2;
        public bool normalItem;
        int length;
        ParticleSystem.Particle[] pars;
        ParticleSystem.Particle[] pars2;
        ParticleSystem.TextureSheetAnimationModule ta;

        ParticleSystem.Particle p;
        Vector3 hogeVec;
        ParticleSystem.EmitParams param;

        private void Awake()
        {
            // At the lowest quality level the mirror system is switched off and texture sheet
            // animation stops; module structs write straight through to the particle system.
            if(QualitySettings.GetQualityLevel() == 0)
            {
                par2.gameObject.SetActive(false);
                ta = par.textureSheetAnimation;
                ta.cycleCount = 0;
            }
            if (normalItem)
            {
                // Only the instance flagged normalItem registers itself globally.
                gCon.inst.itemParticle = this;
            }
        }

        private void LateUpdate()
        {
            CheckPosition();
            SetRotation();
            ItemHoming();
        }

        /// <summary>
        /// zMinより下に出たパーティクルは消滅させる
        /// </summary>
        void CheckPosition()
        {
            length = par.GetParticles(ParticleBulletSystem.ParticleManager.manager.particles[num]);
            if(length == 0)
            {
                return;
            }
            for (int i = 0; i < length; i++)
            {
                if (ParticleBulletSystem.ParticleManager.manager.particles[num][i].position.z < gCon.inst.zMin - 1)
                {
                    ParticleBulletSystem.ParticleManager.manager.particles[num][i].remainingLifetime = 0;
                }
            }
            par.SetParticles(ParticleBulletSystem.ParticleManager.manager.particles[num], length);
        }

        private void SetRotation()
        {
            // This checks gCon.inst.quality, a separate value from the QualitySettings level
            // tested in Awake.
            if (gCon.inst.quality == 0)
            {
                return;
            }

            pars = ParticleBulletSystem.ParticleManager.manager.particles[num];
            pars2 = pars;
            length = par.GetParticles(pars);
            par2.SetParticles(pars2, length);
        }

        private void ItemHoming()
        {
            if(!homing)
            {
                return;
            }
            length = par.GetParticles(ParticleBulletSystem.ParticleManager.manager.particles[num]);
            if (length == 0)
            {
                return;
            }
            for (int i = 0; i < length; i++)
            {
                p = ParticleBulletSystem.ParticleManager.manager.particles[num][i];
                // Skipping a particle at the player's exact position avoids giving LookRotation a
                // zero vector.
                if(gCon.inst.playerTr.localPosition != p.position)
                {
                    hogeVec = Quaternion.LookRotation(gCon.inst.playerTr.localPosition - p.position) * Vector3.forward;
                    hogeVec *= 20;
                    // Lerp clamps t to 1, so steering is partial only within 0.2 of a remaining
                    // lifetime of 10. At 9.9, t = 0.5 and velocity moves halfway to 20 units per
                    // second toward the player; from 9.8 down it is replaced outright.
                    p.velocity = Vector3.Lerp(p.velocity, hogeVec, Mathf.Abs(p.remainingLifetime - 10f) * 5f);
                    ParticleBulletSystem.ParticleManager.manager.particles[num][i] = p;
                }
            }
            par.SetParticles(ParticleBulletSystem.ParticleManager.manager.particles[num], length);
        }

        int numInside;
        void OnParticleTrigger()
        {
            if (!ParticleBulletSystem.ParticleManager.manager)
            {
                return;
            }
            numInside = par.GetTriggerParticles(ParticleSystemTriggerEventType.Inside, inside);
            if (numInside <= 0)
            {
                return;
            }
            param = ParticleBulletSystem.ParticleManager.manager.emitParamsDefault;
            for (int i = 0; i < numInside; i++)
            {
                param.position = inside[i].position;
                param.velocity = inside[i].velocity;
                param.rotation = inside[i].rotation;
                // Each copy keeps the caught particle's position, velocity and rotation but lives
                // 10 seconds.
                param.startLifetime = 10;
                p = inside[i];
                p.remainingLifetime = 0;
                inside[i] = p;
                ParticleBulletSystem.ParticleManager.manager.particle[26].Emit(param, 1);
            }
            // Writing the list back applies the zero lifetimes, so the caught particles vanish
            // from par.
            par.SetTriggerParticles(ParticleSystemTriggerEventType.Inside, inside);
        }

    }
}
