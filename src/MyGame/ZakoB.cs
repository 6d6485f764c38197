/*
 * Moves a pooled enemy in from a random start velocity toward a far target, firing while it is
 * slow. OnSpawned aims the first velocity at a point from gCon.inst.RandomVector. It then swaps
 * moveTarget for a point at z zMax. FixedUpdate pulls toward that target, despawns past zMax+10
 * and, while speed is under 10, builds up fireTime that the colour's shot methods spend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame
{
    public class ZakoB : MonoBehaviour, SpawnMessage, DeSpawnMessage
    {
        public Transform tr;
        public enemyColor ec;
        public Transform gun;

        Rigidbody rb;
        Vector3 moveTarget;
        bool checkView;
        float fireTime;

        void Awake()
        {
            rb = GetComponent<Rigidbody>();
        }

        public void OnSpawned()
        {
            moveTarget = gCon.inst.RandomVector(Vector3.forward * 6f + Vector3.right * 6f);
            rb.velocity = moveTarget - rb.position;
            // Integer overload: x is -12..11.
            moveTarget.Set(Random.Range(-12, 12), 0, gCon.inst.zMax);
        }
        public void OnDespawned()
        {
            StopAllCoroutines();
        }

        void FixedUpdate()
        {
            // The acceleration equals the offset to the target, so it is stronger the farther away
            // the enemy is.
            rb.AddForce(moveTarget - rb.position, ForceMode.Acceleration);
            // Toggling makes the despawn check run on every other step.
            checkView = !checkView;
            if (checkView && rb.position.z > gCon.inst.zMax + 10f)
            {
                ExecuteEvents.Execute<DespawnRecieveMessage>(gameObject, null,
                    (recieveTarget, y) => recieveTarget.DoDespawn());
            }
            // sqrMagnitude under 100 means speed under 10; only then does it shoot and fireTime
            // grow.
            if (rb.velocity.sqrMagnitude < 100f)
            {
                switch (ec)
                {
                    case enemyColor.Blue:
                        Blue();
                        break;
                    case enemyColor.Red:
                        Red();
                        break;
                    case enemyColor.Green:
                        break;
                    case enemyColor.Purple:
                        break;
                    case enemyColor.Teal:
                        break;
                }

                fireTime += Time.deltaTime;
            }

        }
        void Blue()
        {
            if (fireTime < 0.3)
            {
                return;
            }
            ParticleBulletSystem.ParticleManager.manager.Emit_OneShot(2, gun, 20f, 1f * gCon.inst.blueSize);
            gCon.inst.LaserShotSound1(rb.position);
            // Spends 0.3*rank: at rank 2, firing at 0.3 leaves -0.3, so the next shot needs 0.6 s
            // more of slow time.
            fireTime -= 0.3f * gCon.inst.rank;
        }

        void Red()
        {
            // Fires once fireTime reaches two steps' deltaTime and spends that much, so about one
            // shot every second step while slow.
            if (fireTime < Time.deltaTime * 2f)
            {
                return;
            }
            gCon.inst.RedShot(gun, 40f);
            gCon.inst.VulcanSound1(rb.position);
            fireTime -= Time.deltaTime * 2f;
        }

        void LookAt()
        {
            // With the look rotation first and a small t, the result stays close to facing the
            // player.
            tr.rotation = Quaternion.Lerp(Quaternion.LookRotation(gCon.inst.playerTr.localPosition - tr.localPosition), tr.rotation, Time.deltaTime / 3f);
        }

        IEnumerator Shot_Blue()
        {
            yield return gCon.inst.wfs1;
            while (true)
            {
                yield return gCon.inst.wfs1;
            }
        }

        /// <summary>
        /// Fires 20 shots a wfs005 apart, then pauses on wfs1, and repeats.
        /// </summary>
        IEnumerator Shot_Red()
        {
            yield return gCon.inst.wfs1;
            while (true)
            {
                for (int i = 0; i < 20; i++)
                {
                    gCon.inst.ShotGun_Red(gun, 5, 20f, 40f);
                    yield return gCon.inst.wfs005;
                }
                yield return gCon.inst.wfs1;
            }
        }
    }
}
