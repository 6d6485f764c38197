/*
 * Draws a pooled beam that casts a ray forward every frame and stretches a LineRenderer to the hit
 * point or to its maximum length, optionally damaging what it hits. Spawning plays a sound,
 * schedules the beam's own despawn after duration seconds, and starts the timers for frame
 * flipping and jagged oscillation. Despawning cancels those timers. The beamLength that Raycast
 * stores is read later by the oscillation timer to place its vertices. The texture's horizontal
 * scale follows the current length, so longer beams repeat the texture more times.
 */
using UnityEngine;
using AlteDex;
using UnityEngine.EventSystems;
using ParticleBulletSystem;
using MyGame;

namespace AlteDex
{
    [RequireComponent(typeof(LineRenderer))]
    public class ChargeShotRay : MonoBehaviour, SpawnMessage, DeSpawnMessage
    {
        public bool sendDamage;
        public LayerMask layerMask;
        public Texture[] BeamFrames;
        public float FrameStep;
        public bool RandomizeFrames = false;
        public int Points;
        public float MaxBeamLength;
        public float beamScale;
        public bool AnimateUV = false;
        public float UVTime;
        public bool Oscillate = false;
        public float Amplitude;
        public float OscillateTime;
        public float duration = 0.3f;

        private LineRenderer lineRenderer;
        private RaycastHit hitPoint;
        private int frameNo;
        private int FrameTimerID;
        private int OscillateTimerID;
        private float beamLength;
        private float initialBeamOffset;
        private Transform tr;
        private Vector3 hogeVec = new Vector3();
        private Vector2 vec2 = new Vector2();
        private bool hitAndDestroy;
        private Ray ray = new Ray();
        private bool firstShot;
        private int emitFrame;

        void Awake()
        {
            lineRenderer = GetComponent<LineRenderer>();
            if (!AnimateUV && BeamFrames.Length > 0)
            {
                lineRenderer.material.mainTexture = BeamFrames[0];
            }
            // Gives each instance a different starting point for the UV scroll that Update adds.
            initialBeamOffset = Random.Range(0f, 5f);
            tr = transform;
        }

        public void OnSpawned()
        {
            firstShot = true;

            gCon.inst.soundPool.Spawn(gCon.inst.lightningBoltSound, tr.localPosition, Quaternion.identity);
            // The pool removes the beam after duration seconds, whether or not anything was hit.
            gCon.inst.bulletPool.Despawn(tr, duration);

            // With a single frame there is nothing to cycle, and Awake already assigned it unless
            // AnimateUV is set.
            if (BeamFrames.Length > 1) Animate();
            if (Oscillate && Points > 0)
                OscillateTimerID = OBRELINTime.time.AddTimer(OscillateTime, OnOscillate);
        }

        public void OnDespawned()
        {
            frameNo = 0;

            // -1 marks that no timer is pending, so a later despawn does not try to remove the
            // same ID again.
            if (FrameTimerID != -1)
            {
                OBRELINTime.time.RemoveTimer(FrameTimerID);
                FrameTimerID = -1;
            }
            if (OscillateTimerID != -1)
            {
                OBRELINTime.time.RemoveTimer(OscillateTimerID);
                OscillateTimerID = -1;
            }
        }

        void Raycast()
        {
            ray.direction = tr.forward;
            ray.origin = tr.localPosition;

            // This is the fallback scale for a miss and is replaced on a hit. For example,
            // MaxBeamLength 50 and beamScale 2 give 50 × 0.2 = 10.
            gCon.inst.hogeFloat = MaxBeamLength * (beamScale / 10f);

            if (Physics.Raycast(ray, out hitPoint, MaxBeamLength, layerMask))
            {
                beamLength = Vector3.Distance(tr.position, hitPoint.point);
                // When oscillating, OnOscillate places the end vertex, so it is not written here.
                if (!Oscillate)
                {
                    lineRenderer.SetPosition(1, new Vector3(0, 0, beamLength));
                }

                gCon.inst.hogeFloat = beamLength * (beamScale / 10f);

                if (sendDamage)
                {
                    // The first hit after a spawn deals the full damage value once. Later frames
                    // deal that value times deltaTime, which spreads the same amount over each
                    // second of contact.
                    if (firstShot)
                    {
                        ExecuteEvents.Execute<DamageMessage>(hitPoint.rigidbody.gameObject, null,
                       (recieveTarget, y) => recieveTarget.Damage(gCon.inst.plasmaGun.nowRayDamage));
                        firstShot = false;
                        emitFrame = 0;
                    }
                    else
                    {
                        ExecuteEvents.Execute<DamageMessage>(hitPoint.rigidbody.gameObject, null,
                       (recieveTarget, y) => recieveTarget.Damage(gCon.inst.plasmaGun.nowRayDamage * Time.deltaTime));
                    }

                }

                emitFrame++;

                // emitFrame counts hit frames 1, 2, 3, so one particle is emitted on every third
                // frame that hits something.
                if (emitFrame > 2)
                {
                    ParticleManager.manager.Emit(0, 1, hitPoint.point);
                    emitFrame = 0;
                }
            }
            else
            {
                beamLength = MaxBeamLength;
                if (!Oscillate)
                {
                    lineRenderer.SetPosition(1, new Vector3(0, 0, beamLength));
                }
            }
            gCon.inst.hogeVec2.Set(gCon.inst.hogeFloat, 1);
            lineRenderer.material.SetTextureScale("_MainTex", gCon.inst.hogeVec2);
        }

        float GetRandomNoise()
        {
            return Random.Range(-Amplitude, Amplitude);
        }

        void OnFrameStep()
        {
            if (RandomizeFrames)
            {
                // A random index replaces the current one before use, so the increment below only
                // matters for the wraparound check.
                frameNo = Random.Range(0, BeamFrames.Length);
            }

            lineRenderer.material.mainTexture = BeamFrames[frameNo];
            frameNo++;

            if (frameNo == BeamFrames.Length)
            {
                frameNo = 0;
            }
        }

        void OnOscillate()
        {
            // The vertex count scales with beam length. For example, beamLength 25 and Points 4
            // give (2.5 × 4) = 10 vertices.
            int numPoints = (int)((beamLength / 10) * Points);

            if (numPoints < 2)
            {
                lineRenderer.SetVertexCount(2);
                lineRenderer.SetPosition(0, Vector3.zero);
                gCon.inst.hogeVec.Set(0, 0, beamLength);
                lineRenderer.SetPosition(1, gCon.inst.hogeVec);
            }
            else
            {
                lineRenderer.SetVertexCount(numPoints);
                lineRenderer.SetPosition(0, Vector3.zero);
                // Interior vertices get x/y noise in ±Amplitude and evenly spaced z, while both
                // endpoints stay on the axis at 0 and beamLength.
                for (int p = 1; p < numPoints - 1; p++)
                {
                    lineRenderer.SetPosition(p, new Vector3(GetRandomNoise(), GetRandomNoise(), (beamLength / (numPoints - 1)) * p));
                }
                gCon.inst.hogeVec.Set(0, 0, beamLength);
                lineRenderer.SetPosition(numPoints - 1, gCon.inst.hogeVec);
            }
        }

        void Animate()
        {
            frameNo = 0;
            lineRenderer.material.mainTexture = BeamFrames[frameNo];

            // Frame 0 is shown immediately, so frameNo is set to 1 for the first timer tick to
            // show the next frame.
            FrameTimerID = OBRELINTime.time.AddTimer(FrameStep, OnFrameStep);
            frameNo = 1;
        }

        void Update()
        {
            if (AnimateUV)
            {
                // The offset grows steadily with time, scrolling the texture along the beam at
                // UVTime units per second.
                gCon.inst.hogeVec2.Set(Time.time * UVTime + initialBeamOffset, 0);
                lineRenderer.material.SetTextureOffset("_MainTex", gCon.inst.hogeVec2);
            }

            Raycast();
        }
    }
}
