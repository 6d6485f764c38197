/*
 * Works like ItemParticle on the buffer ParticleManager.manager.particles[num]. Each LateUpdate it
 * culls, mirrors par onto par2 and optionally steers toward the player, in that order, with each
 * step re-reading and rewriting the buffer. It differs by using a fixed z cutoff and never
 * registering itself globally. On trigger it credits gCon.inst.GetItem with the number of caught
 * particles instead of re-emitting them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyGame
{
    /// <summary>
    /// gcon.playerに入れば消滅して得点
    /// </summary>
    public class ItemParticle2 : MonoBehaviour
    {
        public int num = 7;
        public bool homing;
        public ParticleSystem par;
        public ParticleSystem par2;
        List<ParticleSystem.Particle> inside = new List<ParticleSystem.Particle>();
        public int num2;
        int length;
        ParticleSystem.Particle[] pars;
        ParticleSystem.Particle[] pars2;
        ParticleSystem.TextureSheetAnimationModule ta;

        ParticleSystem.Particle p;
        Vector3 hogeVec;
        ParticleSystem.EmitParams param;
        int numInside;
        /// <summary>
        /// At QualitySettings level 0 the mirror par2 is disabled and the texture sheet animation
        /// stops cycling.
        /// </summary>
        void Awake()
        {
            if (QualitySettings.GetQualityLevel() == 0)
            {
                par2.gameObject.SetActive(false);
                ta = par.textureSheetAnimation;
                ta.cycleCount = 0;
            }
        }

        void LateUpdate()
        {
            CheckPosition();
            SetRotation();
            ItemHoming();
        }

        /// <summary>
        /// z座標が-7より下のパーティクルは消滅させる
        /// </summary>
        void CheckPosition()
        {
            // GetParticles returns how many live particles were copied; only that many are
            // examined and written back.
            length = par.GetParticles(ParticleBulletSystem.ParticleManager.manager.particles[num]);
            if (length == 0)
            {
                return;
            }
            for (int i = 0; i < length; i++)
            {
                if (ParticleBulletSystem.ParticleManager.manager.particles[num][i].position.z < -7)
                {
                    ParticleBulletSystem.ParticleManager.manager.particles[num][i].remainingLifetime = 0;
                }
            }
            par.SetParticles(ParticleBulletSystem.ParticleManager.manager.particles[num], length);
        }

        private void SetRotation()
        {
            // Reads gCon.inst.quality, not the QualitySettings level used in Awake.
            if(gCon.inst.quality == 0)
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
            if (!homing)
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

                // Equal positions are skipped so LookRotation never gets a zero direction.
                if (gCon.inst.playerTr.localPosition != p.position)
                {
                    hogeVec = Quaternion.LookRotation(gCon.inst.playerTr.localPosition - p.position) * Vector3.forward; 
                    hogeVec *= 20;
                    // t = abs(remainingLifetime - 10) * 5, clamped by Lerp to 1. At remaining 9.9
                    // the velocity moves halfway to the 20 unit per second target; at 9.8 or less
                    // it is replaced.
                    p.velocity = Vector3.Lerp(p.velocity, hogeVec, Mathf.Abs(p.remainingLifetime - 10f) * 5f);
                    ParticleBulletSystem.ParticleManager.manager.particles[num][i] = p;
                }
            }
            par.SetParticles(ParticleBulletSystem.ParticleManager.manager.particles[num], length);
        }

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
            // Zeroing lifetimes marks every caught particle for removal once the list is written
            // back below.
            for (int i = 0; i < numInside; i++)
            {
                p = inside[i];
                p.remainingLifetime = 0;
                inside[i] = p;
            }

            // One call credits all particles caught in this event; for example, 3 inside gives
            // GetItem(3, player position).
            gCon.inst.GetItem(numInside, gCon.inst.playerTr.localPosition);
            par.SetTriggerParticles(ParticleSystemTriggerEventType.Inside, inside);
        }
    }
}
