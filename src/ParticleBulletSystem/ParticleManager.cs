using System.Collections.Generic;
using UnityEngine;

namespace ParticleBulletSystem
{
    /// <summary>
    /// The scene's bullet and effect particle systems, addressed by index, with their damage power
    /// and the shot patterns that emit bullets from a gun transform. Bullets fly in the gun's
    /// horizontal plane: directions are turned from gun.forward around gun.up.
    /// </summary>
    public class ParticleManager : MonoBehaviour
    {
        public static ParticleManager manager;

        [Tooltip("Bullet and effect systems; the index is the number other scripts use")]
        public ParticleSystem[] particle;
        [Tooltip("Damage of one hit by the system with the same index")]
        public float[] power;

        [HideInInspector]
        public ParticleSystem.Particle[][] particles;
        [HideInInspector]
        public List<GameObject> particleObject = new List<GameObject>();
        [HideInInspector]
        public ParticleSystem.EmitParams emitParamsDefault;

        ParticleSystem.EmitParams param;

        void Awake()
        {
            manager = this;
            // One GetParticles buffer per system, as long as the system can hold; particleObject
            // stays parallel to particle, so an empty slot keeps its index.
            particles = new ParticleSystem.Particle[particle.Length][];
            particleObject.Clear();
            for (int i = 0; i < particle.Length; i++)
            {
                if (particle[i])
                {
                    particles[i] = new ParticleSystem.Particle[particle[i].main.maxParticles];
                    particleObject.Add(particle[i].gameObject);
                }
                else
                {
                    particles[i] = new ParticleSystem.Particle[0];
                    particleObject.Add(null);
                }
            }
        }

        /// <summary>
        /// Index of the system. One the scene doesn't list (on a pooled prefab: the enemy laser, a spawner) is added
        /// on first use with its own buffer and power 1, as ReceiveParticleDamage counts unlisted systems; -1 for null.
        /// </summary>
        public int GetNumber(ParticleSystem par)
        {
            int i = System.Array.IndexOf(particle, par);
            if (i < 0 && par)
            {
                i = particle.Length;
                System.Array.Resize(ref particle, i + 1);
                System.Array.Resize(ref particles, i + 1);
                System.Array.Resize(ref power, i + 1);
                particle[i] = par;
                particles[i] = new ParticleSystem.Particle[par.main.maxParticles];
                power[i] = 1f;
                particleObject.Add(par.gameObject);
            }
            return i;
        }

        /// <summary>
        /// The registered system on go, else whatever ParticleSystem go has (null if none).
        /// </summary>
        public ParticleSystem GetParticleSystem(GameObject go)
        {
            int i = particleObject.IndexOf(go);
            if (i >= 0)
            {
                return particle[i];
            }
            return go.GetComponent<ParticleSystem>();
        }

        public float GetPower(int num)
        {
            return power[num];
        }

        public float GetPower(ParticleSystem par)
        {
            return GetPower(GetNumber(par));
        }

        /// <summary>
        /// Emits count particles from the system's own transform with its start values.
        /// </summary>
        public void Emit(int num, int count)
        {
            particle[num].Emit(count);
        }

        public void Emit(int num, int count, Vector3 pos)
        {
            Emit(particle[num], count, pos);
        }

        public void Emit(int num, int count, Vector3 pos, Quaternion rot)
        {
            param = emitParamsDefault;
            param.position = pos;
            param.rotation3D = rot.eulerAngles;
            particle[num].Emit(param, count);
        }

        /// <summary>
        /// Emits count particles at pos; everything but the position comes from the system.
        /// </summary>
        public void Emit(ParticleSystem par, int count, Vector3 pos)
        {
            param = emitParamsDefault;
            param.position = pos;
            par.Emit(param, count);
        }

        /// <summary>
        /// One bullet from the gun's position along gun.forward.
        /// </summary>
        public void Emit_OneShot(int num, Transform gun, float speed, float size)
        {
            Emit_OneShot(particle[num], gun, speed, size);
        }

        public void Emit_OneShot(int num, Transform gun, float speed, float size, float lifetime)
        {
            SetBullet(gun.position, gun.forward * speed, size);
            param.startLifetime = lifetime;
            particle[num].Emit(param, 1);
        }

        public void Emit_OneShot(ParticleSystem par, Transform gun, float speed, float size)
        {
            SetBullet(gun.position, gun.forward * speed, size);
            par.Emit(param, 1);
        }

        /// <summary>
        /// rows directions spread evenly across arc degrees, centred on gun.forward (the first at
        /// -arc/2, the last at +arc/2; one row flies straight). Each direction gets cols bullets:
        /// column j flies at speed * (1 + speedRate * j) with size * (1 + sizeRate * j).
        /// </summary>
        public void Emit_MultiWay(int num, Transform gun, float speed, float speedRate, float size, float sizeRate,
            float arc, float lifetime, int rows, int cols)
        {
            for (int i = 0; i < rows; i++)
            {
                float angle = 0f;
                if (rows > 1)
                {
                    angle = -arc / 2f + arc * i / (rows - 1);
                }
                EmitColumns(num, gun, angle, speed, speedRate, size, sizeRate, lifetime, cols);
            }
        }

        /// <summary>
        /// rows directions around the full circle, 360 / rows degrees apart, the first along
        /// gun.forward; columns as in Emit_MultiWay.
        /// </summary>
        public void Emit_CycleShot(int num, Transform gun, float speed, float speedRate, float size, float sizeRate,
            float lifetime, int rows, int cols)
        {
            for (int i = 0; i < rows; i++)
            {
                EmitColumns(num, gun, 360f * i / rows, speed, speedRate, size, sizeRate, lifetime, cols);
            }
        }

        /// <summary>
        /// A block of rows x cols bullets facing forward, size apart: row i is i * size ahead of
        /// the gun, the columns are centred across gun.right. All fly along gun.forward at speed.
        /// </summary>
        public void Emit_SquareShot(int num, Transform gun, float speed, float size, int rows, int cols)
        {
            Vector3 forward = gun.forward;
            Vector3 right = gun.right;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    Vector3 pos = gun.position + forward * (size * i) + right * (size * (j - (cols - 1) / 2f));
                    SetBullet(pos, forward * speed, size);
                    particle[num].Emit(param, 1);
                }
            }
        }

        /// <summary>
        /// count bullets spread over arc degrees measured in the gun's plane from gun.right
        /// towards gun.forward, each in the middle of its arc / count slice (so 360 gives an even
        /// ring). Speed, size and lifetime are the system's own. Callers turn the gun by
        /// -90 + arc / 2 first to centre the spread on gun.forward.
        /// </summary>
        public void ShotGun2D(int num, int count, float arc, Transform gun)
        {
            float speed = particle[num].main.startSpeedMultiplier;
            for (int i = 0; i < count; i++)
            {
                float rad = arc * (i + 0.5f) / count * Mathf.Deg2Rad;
                param = emitParamsDefault;
                param.position = gun.position;
                param.velocity = (gun.right * Mathf.Cos(rad) + gun.forward * Mathf.Sin(rad)) * speed;
                particle[num].Emit(param, 1);
            }
        }

        public void ClearAllParticle()
        {
            for (int i = 0; i < particle.Length; i++)
            {
                if (particle[i])
                {
                    particle[i].Clear();
                }
            }
        }

        void SetBullet(Vector3 pos, Vector3 velocity, float size)
        {
            param = emitParamsDefault;
            param.position = pos;
            param.velocity = velocity;
            param.startSize = size;
        }

        void EmitColumns(int num, Transform gun, float angle, float speed, float speedRate, float size, float sizeRate,
            float lifetime, int cols)
        {
            Vector3 dir = Quaternion.AngleAxis(angle, gun.up) * gun.forward;
            for (int j = 0; j < cols; j++)
            {
                SetBullet(gun.position, dir * (speed * (1f + speedRate * j)), size * (1f + sizeRate * j));
                param.startLifetime = lifetime;
                particle[num].Emit(param, 1);
            }
        }
    }
}
