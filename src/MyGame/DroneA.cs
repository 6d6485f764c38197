/*
 * Pooled drone that flings asteroids at the player. After spawning it drops to y 0, then waits up
 * to 2 seconds for any spawned asteroid. It then homes on the closest one, and when it touches
 * that target it grabs it. It carries the asteroid for 0.5 seconds while turning toward the
 * player, then launches it and seeks again. With no asteroids left it rises and asks to be
 * despawned. target, hold and canHold are shared between the coroutines and the collision
 * callbacks, and f is reused as the deadline of whichever phase is running.
 */
using System.Collections;
using DG.Tweening;
using ObjectPooling;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame {
    public class DroneA : MonoBehaviour, SpawnMessage, DeSpawnMessage {
        Transform tr;
        Transform target;
        float f;
        bool canHold;
        Rigidbody rb;
        bool hold;

        void Awake() {
            tr = transform;
            rb = GetComponent<Rigidbody>();
        }

        public void OnSpawned() {
            // Flags and velocity are reset inside MyCoroutine, so each reuse from the pool starts
            // from the same state.
            StartCoroutine(MyCoroutine());
        }

        public void OnDespawned() {
            StopAllCoroutines();
            tr.DOKill();
            rb.velocity = Vector3.zero;
        }

        IEnumerator MyCoroutine() {
            target = null;
            rb.velocity = Vector3.zero;
            canHold = false;
            hold = false;
            //浮遊
            tr.DOMoveY(0, 1).SetEase(Ease.OutSine);
            yield return gCon.inst.wfs1;

            // Sinks at 1 unit per second for up to 2 seconds, stopping early once within 0.1 of
            // the floor.
            f = Time.time + 2;
            while (f > Time.time) {
                if (tr.localPosition.y <= 0.1) break;
                rb.velocity = Vector3.down;
                yield return null;
            }

            rb.velocity = Vector3.zero;
            SetY();
            // Grabbing is only allowed from here on, so contacts during the descent are ignored.
            canHold = true;
            f = Time.time + 2;
            while (f > Time.time) {
                if (gCon.inst.enemyPool.GetPrefabPool(gCon.inst.asteroid).spawned.Count > 0) {
                    StartCoroutine(AsteroidSeek());
                    yield break;
                }
                yield return null;
            }
            StartCoroutine(Fade());
        }

        void SetY() {
            // Flattens the drone onto y 0 so seeking and carrying stay in the play plane.
            if(tr.localPosition.y != 0) {
                gCon.inst.hogeVec.Set(tr.localPosition.x, 0, tr.localPosition.z);
                tr.localPosition = gCon.inst.hogeVec;
            }
        }

        IEnumerator AsteroidSeek() {
            target = gCon.inst.GetClosestAsteroid(tr);
            f = Time.time + 10;
            // GetClosestAsteroid can return nothing, in which case the drone leaves.
            if (!target) {
                StartCoroutine(Fade());
                yield break;
            }
            while (target.gameObject.activeSelf && f > Time.time) {
                SetY();
                //追尾
                tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.LookRotation(target.localPosition - tr.position, Vector3.up), Time.deltaTime * 20);
                rb.velocity = tr.forward * 20;
                // The target is re-picked every frame, so the drone switches to whichever asteroid
                // becomes closest.
                target = gCon.inst.GetClosestAsteroid(tr);
                yield return null;
            }

            // When the 10-second chase ends or the target goes inactive, the drone either restarts
            // seeking or fades if no asteroids remain.
            if (gCon.inst.enemyPool.GetPrefabPool(gCon.inst.asteroid).spawned.Count > 0) {
                StartCoroutine(AsteroidSeek());
            } else {
                StartCoroutine(Fade());
            }
        }

        private void OnCollisionEnter(Collision collision) {
            if (!gameObject.activeSelf) return;
            if (hold) return;
            // Any contact while not holding caps speed at 10, below the usual cap of 20.
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, 10);
            if (!target) return;
            if (collision.gameObject != target.gameObject || canHold == false) return;
            target = collision.transform;
            // Stopping the seek first keeps it from overwriting the drone's velocity while it
            // carries the asteroid.
            StopAllCoroutines();
            StartCoroutine(AsteroidAttack());
            hold = true;
        }

        private void OnCollisionExit(Collision collision) {
            if (!gameObject.activeSelf) return;
            // Losing contact with the held target drops it and sends the drone back to seeking.
            if (!hold) return;
            if (!target) return;
            if (collision.gameObject != target.gameObject || canHold == false) return;
            target = null;
            StopAllCoroutines();
            StartCoroutine(AsteroidSeek());
            hold = false;
        }

        private void FixedUpdate() {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, 20);
        }

        IEnumerator AsteroidAttack() {
            f = Time.time + 0.5f;
            while (target.gameObject.activeSelf && f > Time.time) {
                SetY();
                tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.LookRotation(gCon.inst.playerTr.localPosition - tr.position, Vector3.up), Time.deltaTime * 20);
                // The held asteroid is pinned 1 unit in front of the drone each frame while it
                // turns.
                target.localPosition = tr.localPosition + tr.forward * 1;
                yield return null;
            }
            if (target.gameObject.activeSelf) {
                ExecuteEvents.Execute<PRecieveMessage>(target.gameObject, null, (recieveTarget, y) => recieveTarget.SetVelocity(tr.forward * 40, tr.right * -1000));
                gCon.inst.soundPool.Spawn(gCon.inst.metalShotSound, tr.localPosition, Quaternion.identity);
                ParticleBulletSystem.ParticleManager.manager.Emit(21, 1, tr.localPosition);
            }
            target = null;
            hold = false;
            // A short pause before seeking again gives the launched asteroid time to clear the
            // drone.
            yield return gCon.inst.wfs02;
            StartCoroutine(AsteroidSeek());
        }

        IEnumerator Fade() {
            // A drone that is holding an asteroid does not leave.
            if (hold) yield break;
            StopCoroutine("AsteroidAttack");
            StopCoroutine("AsteroidSeek");
            rb.velocity = Vector3.zero;
            canHold = false;
            tr.DOMoveY(20, 1).SetEase(Ease.InSine);
            yield return gCon.inst.wfs1;
            // The despawn request is sent to this drone's own object, so a DespawnRecieveMessage
            // handler on it does the pooling.
            ExecuteEvents.Execute<DespawnRecieveMessage>(gameObject, null, (recieveTarget, y) => recieveTarget.DoDespawn());
        }
    }
}
