/*
 * Drives a pooled laser beam that fires once each time it is spawned. On spawn it plays a sound,
 * schedules its own despawn, starts texture-frame animation when there are several frames, then
 * raycasts. The raycast sets the beam length, impact marker, texture tiling and the weapon's next
 * fire time. It casts forward and also back from the far point toward the muzzle, so a nearer
 * collider found by either cast decides the result. It overwrites the shared scratch values
 * hogeVec, hogeVec2 and hogeFloat on gCon.inst, and OnDespawned clears the frame timer so a reused
 * instance starts fresh.
 */
using UnityEngine;
using MyGame;

namespace AlteDex
{
    /// <summary>
    /// Awake fetches this LineRenderer without a null check, so the attribute guarantees it exists.
    /// </summary>
    [RequireComponent(typeof(LineRenderer))]


    public class PlayerLaser : MonoBehaviour, SpawnMessage, DeSpawnMessage
    {

        // Inspector Assigned
        public float duration=.3f;
        public LayerMask layerMask;         // What to raycast against
        public Texture[] BeamFrames;        // Animation Frames
        public float FrameStep;             // Duration of Each Animation Frame
        public float MaxBeamLength;         // Maximum Beam Distance
        public float beamScale;             // Texture Tiling Along the Beam
        public bool AnimateUV;              // If Animating
        public float UVTime;                // UV Time
        public Transform rayImpact;         // Impact Transform
        public Transform rayMuzzle;         // Muzzle Transform
        public Material retroMat;		    // Used for Retro Mode

        private LineRenderer lineRenderer;
        private RaycastHit hit;
        int frameNo = 0;                    // Frame Index
        /// <summary>
        /// Reset to -1 once the timer is removed on despawn.
        /// </summary>
        int FrameTimerID;                   // Frame Timer ID
        float beamLength;                   // Current Beam Length
        /// <summary>
        /// Random start for the UV scroll, so beams spawned together do not scroll in step.
        /// </summary>
        float initialBeamOffset;            // For Randomizing Scroll
        /// <summary>
        /// Taken from the line's start width before retro mode divides it, so the sphere-cast
        /// radius is the same in both modes.
        /// </summary>
        float width;                        // Raycast Width
        Transform tr;


        /// <summary>
        /// End point of the beam, with only z set to the current beam length.
        /// </summary>
        Vector3 hogeVec;
        Vector2 vec2;

        void Awake()
        {
            // Initialize
            lineRenderer = GetComponent<LineRenderer>();

            // A static beam shows the first frame, and the length check avoids indexing an empty
            // array.
            if (!AnimateUV && BeamFrames.Length > 0)
            {
                lineRenderer.material.mainTexture = BeamFrames[0];
            }
            initialBeamOffset = Random.Range(0f, 5f);
            tr = transform;
            width = lineRenderer.startWidth;

            // Retro Settings
            if (gCon.inst.retro)
            {
                // Retro mode hides the muzzle and impact markers, thins the line to a fifth of its
                // width and swaps in the retro material.
                rayImpact.gameObject.SetActive(false);
                rayMuzzle.gameObject.SetActive(false);
                lineRenderer.startWidth /= 5f;
                lineRenderer.endWidth /= 5f;
                lineRenderer.material = retroMat;
            }
        }

        public void OnSpawned()
        {
            gCon.inst.soundPool.Spawn(gCon.inst.lightningBoltSound, tr.localPosition, Quaternion.identity);
            // Hands the despawn back to the pool to run after duration seconds.
            gCon.inst.bulletPool.Despawn(tr, duration);

            // Animate if Textures are Assigned
            if (BeamFrames.Length > 1)
                Animate();

            // Process the Raycasting
            Raycast();
        }

        public void OnDespawned()
        {
            // Reset Frames / Timers
            frameNo = 0;

            if (FrameTimerID != -1)
            {
                OBRELINTime.time.RemoveTimer(FrameTimerID);
                FrameTimerID = -1;
            }
        }


        /// <summary>
        /// hitNum is -1 for a miss, -2 when the backward linecast decided the hit, or the pass
        /// index i for a forward hit.
        /// </summary>
        int hitNum;
        Rigidbody hitRb;
        RaycastHit backHit;
        Ray ray;
        bool isHit;
        void Raycast()
        {
            ray.direction = tr.forward;
            ray.origin = tr.position;


            for (int i = 0; i < 100; i++)
            {
                // Each pass starts clean, so a body deactivated by an earlier pass is not hit again.
                hitNum = -1;
                hitRb = null;
                isHit = false;

                // Sphere-casts up to zMax, ignoring triggers; only a hit body with a rigidbody
                // counts as a forward target.
                if (Physics.SphereCast(ray, width, out hit, gCon.inst.zMax, layerMask, QueryTriggerInteraction.Ignore))
                {
                    hitRb = hit.rigidbody;
                    isHit = true;
                }

                // The backward check starts at the forward hit's z, or at zMax, using the beam's
                // local x and y of 0.
                if (hitRb)
                {
                    gCon.inst.hogeVec.Set(tr.localPosition.x, 0, hit.point.z);
                }
                else
                {
                    gCon.inst.hogeVec.Set(tr.localPosition.x, 0, gCon.inst.zMax);
                }


                if (Physics.Linecast(gCon.inst.hogeVec, ray.origin, out backHit, layerMask, QueryTriggerInteraction.Ignore))
                {
                    // The back hit wins when there is no forward body or it is nearer in z, for
                    // example z 12 against a forward hit at z 20.
                    if (!hitRb || (hitRb && backHit.point.z < hit.point.z))
                    {
                        hitNum = -2;
                        isHit = true;
                        hitRb = backHit.rigidbody;
                    }
                }

                // Nothing was found either way, so the beam reaches the world barrier.
                if (!isHit)
                {
                    hitNum = -1;
                    break;
                }


                // Raytracing
                if (hitRb)
                {
                    // Direct Hit
                    gCon.inst.SendDamage(hitRb.gameObject, gCon.inst.laserWeapon.damage);

                    // A target still active after damage stops the beam. A deactivated one lets
                    // the next pass cast again to find what lies behind it.
                    if (hitRb.gameObject.activeSelf)
                    {
                        if (hitNum == -2)
                        {
                            break;
                        }

                        hitNum = i;
                        break;
                    }

                }
                else
                {
                    // No Collider in Front of Target
                    if (hitNum != -2)
                    {
                        hitNum = i;
                    }
                }
            }


            switch (hitNum)
            {
                case -2:
                    {

                        // Backtrack Hit
                        beamLength = Vector3.Distance(tr.position, backHit.point);
                        hogeVec.Set(0, 0, beamLength);
                        lineRenderer.SetPosition(1, hogeVec);

                        // Tiling grows with length, so 30 units with beamScale 2 gives 6 repeats.
                        gCon.inst.hogeFloat = beamLength * (beamScale / 10);

                        if (rayImpact)
                        {
                            if (!rayImpact.gameObject.activeSelf)
                                rayImpact.gameObject.SetActive(true);
                            // The impact marker sits half a unit short of the hit point, back
                            // along the beam.
                            rayImpact.position = backHit.point - tr.forward * 0.5f;
                        }

                        gCon.inst.laserWeapon.SetNextFireTime(beamLength / 3);
                        break;
                    }
                case -1:
                    {	// Miss, Meaning, It Just Hit the World Barrier
                        // Length here is measured along z only, from the origin to zMax.
                        beamLength = gCon.inst.zMax - ray.origin.z;
                        hogeVec.Set(0, 0, beamLength);
                        lineRenderer.SetPosition(1, hogeVec);

                        // A miss tiles by MaxBeamLength, not the measured length.
                        gCon.inst.hogeFloat = MaxBeamLength * (beamScale / 10);

                        if (rayImpact && rayImpact.gameObject.activeSelf)
                        {
                            rayImpact.gameObject.SetActive(false);
                        }

                        // A miss passes the full length rather than a third of it.
                        gCon.inst.laserWeapon.SetNextFireTime(beamLength);

                        break;
                    }
                default:
                    {	// Hit
                        beamLength = Vector3.Distance(tr.position, hit.point);
                        hogeVec.Set(0, 0, beamLength);
                        lineRenderer.SetPosition(1, hogeVec);

                        gCon.inst.hogeFloat = beamLength * (beamScale / 10);

                        if (rayImpact)
                        {
                            if (!rayImpact.gameObject.activeSelf)
                                rayImpact.gameObject.SetActive(true);
                            rayImpact.position = hit.point - tr.forward * 0.5f;
                        }

                        gCon.inst.laserWeapon.SetNextFireTime(beamLength / 3);

                        break;
                    }
            }



            // The muzzle marker is kept 0.1 units ahead of the beam start.
            if (rayMuzzle)
                rayMuzzle.position = tr.position + tr.forward * 0.1f;

            // Tiling runs along the beam on U, with one repeat across its width.
            gCon.inst.hogeVec2.Set(gCon.inst.hogeFloat, 1.0f);
            lineRenderer.material.SetTextureScale("_MainTex", gCon.inst.hogeVec2);

        }

        // Animate the Beam
        void OnFrameStep()
        {
            // Shows the current frame, then advances and wraps, so 3 frames cycle 0, 1, 2, 0.
            lineRenderer.material.mainTexture = BeamFrames[frameNo];

            frameNo++;
            if (frameNo == BeamFrames.Length)
                frameNo = 0;
        }

        /// <summary>
        /// Frame 0 is shown at once, then OnFrameStep is registered on the FrameStep timer. frameNo
        /// is set to 1 so the first tick shows the next frame instead of repeating frame 0.
        /// </summary>
        void Animate()
        {
            frameNo = 0;
            lineRenderer.material.mainTexture = BeamFrames[frameNo];
            FrameTimerID = OBRELINTime.time.AddTimer(FrameStep, OnFrameStep);
            frameNo = 1;
        }

        // Scroll UV Each Frame
        void Update()
        {
            // Scrolls U by UVTime per second from the random start offset, with V left at 0.
            if (AnimateUV)
            {
                gCon.inst.hogeVec2.Set(Time.time * UVTime + initialBeamOffset, 0.0f);
                lineRenderer.material.SetTextureOffset("_MainTex", gCon.inst.hogeVec2);
            }
        }
    }
}
