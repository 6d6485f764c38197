/*
 * Pooled enemy health. Spawning refills health from data and registers center, or tr when center
 * is missing, in gCon.inst.enemies, and despawning removes the same entry. Damage comes through
 * Damage and through every collision contact, is scaled by rank and tints a wireframe on the first
 * hit. Reaching zero runs Death, which broadcasts OnDeathMessage, despawns the enemy and spawns
 * its explosion and score. The active flag lets DoDespawn act once per spawn.
 */
using ObjectPooling;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame {
    public class EnemyHealth : MonoBehaviour, DamageMessage, DeathRecieveMessage, DespawnRecieveMessage, SpawnMessage, DeSpawnMessage {
        public EnemyHealth_Data data;
        [HideInInspector] public double health;
        public Transform tr;
        public Renderer wire;
        public GameObject highRend;
        public GameObject retroRend;
        [HideInInspector] public bool death;
        public Transform center;
        bool active;
        Rigidbody rb;

        void Awake() {
            rb = GetComponent<Rigidbody>();
            // The retro and high-detail renderers are swapped only when both are assigned.
            if (gCon.inst.retro && retroRend && highRend) {
                highRend.SetActive(false);
                retroRend.SetActive(true);
            } else {
                if (retroRend && highRend) {
                    highRend.SetActive(true);
                    retroRend.SetActive(false);
                }
            }
        }

        public void OnSpawned() {
            active = true;
            health = data.healthMax;
            death = false;
            if (center) {
                gCon.inst.enemies.Add(center);
            } else gCon.inst.enemies.Add(tr);
        }

        public void Damage(float damage) {
            if (!gameObject.activeSelf) return;

            //被ダメ処理
            damage /= gCon.inst.rank;

            health -= damage;
            WireActive();

            // The death flag keeps further hits below zero from running Death again.
            if (health <= 0 && death == false) {
                Death();
            } else gCon.inst.DamageSound_Enemy(tr.localPosition);
        }

        void WireActive() {
            //被ダメージ処理
            if (wire && gCon.inst.retro == false) {
                // The wire is tinted only when it first turns on; while it stays active, later
                // hits leave its color as it is.
                if (wire.gameObject.activeSelf == false) {
                    wire.gameObject.SetActive(true);
                } else return;

                if (wire.materials.Length > 1) {
                    // Renderer.materials returns a copy of the array, so the edited array has to
                    // be assigned back for the new materials to apply.
                    gCon.inst.hogeMats = wire.materials;
                    for (int i = 0; i < wire.materials.Length; i++) {
                        // The wire material index comes from GetWireColorNum, which is given the
                        // current and maximum health.
                        gCon.inst.hogeMats[i] = gCon.inst.damageWireMat[gCon.inst.GetWireColorNum((float) health, (float) data.healthMax)];
                    }

                    wire.materials = gCon.inst.hogeMats;
                } else {
                    wire.material = gCon.inst.damageWireMat[
                        gCon.inst.GetWireColorNum((float) health, (float) data.healthMax)];
                }
            }
        }

        public void Death() {
            if (death) return;
            death = true;
            ExecuteEvents.Execute<OnDeathMessage>(gameObject, null,
                (recieveTarget, y) => recieveTarget.OnDeath());
            // Despawning happens before the effects, so they are placed from tr.localPosition as
            // it stands.
            gCon.inst.enemyPool.Despawn(tr);

            ParticleBulletSystem.ParticleManager.manager.Emit(data.explosionNumber, 1, tr.localPosition);

            if (data.explosion) {
                gCon.inst.effectPool.Spawn(data.explosion, tr.localPosition, tr.rotation);
            } else {
                ParticleBulletSystem.ParticleManager.manager.Emit(data.explosionNumber, 1, tr.localPosition);
                gCon.inst.ExplosionSound(tr.localPosition);
            }

            gCon.inst.MegaRate(tr.localPosition, data.score, data.megaRateDistance, data.itemCount);
        }

        public void OnDespawned() {
            active = false;
            rb.velocity = Vector3.zero;
            StopAllCoroutines();
            if (center) {
                gCon.inst.enemies.Remove(center);
            } else gCon.inst.enemies.Remove(tr);
        }

        public void DoDespawn() {
            if (active == false) return;
            active = false;
            // Only a living enemy is despawned here; one whose health already reached zero was
            // despawned by Death. Setting health to 0 also makes later collisions ignored.
            if (health > 0) {
                health = 0;
                gCon.inst.enemyPool.Despawn(tr);
            }
        }

        private void OnCollisionEnter(Collision collision) {
            if (health <= 0) return;
            gCon.inst.hogeFloat = collision.impulse.magnitude;
            // The other object receives a tenth of the impulse as damage, while this enemy takes
            // all of it: an impulse of 30 sends 3 and deals 30 divided by rank here.
            gCon.inst.SendDamage(collision.gameObject, gCon.inst.hogeFloat / 10);
            Damage(gCon.inst.hogeFloat);
        }

        /// <summary>
        /// This repeats every physics step while contact lasts, so pressing against something keeps
        /// dealing damage.
        /// </summary>
        private void OnCollisionStay(Collision collision) {
            if (health <= 0) return;
            gCon.inst.hogeFloat = collision.impulse.magnitude;
            gCon.inst.SendDamage(collision.gameObject, gCon.inst.hogeFloat / 10);
            Damage(gCon.inst.hogeFloat);
        }
	}
}
