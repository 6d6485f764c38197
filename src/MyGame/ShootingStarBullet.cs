/*
 * Gives the pooled star projectile health, contact damage and homing. A collision passes
 * impulse-scaled damage to the other body, five times as much while the star is still held, and
 * the star takes damage back through Damage. At zero health, Damage explodes and despawns it. Once
 * fired, hitting an active Enemy makes FixedUpdate steer toward that target. A fired star with no
 * target despawns when it is out of view more than 10 s after spawning. OnSpawned and OnDespawned
 * reset per-use state for the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


namespace MyGame {

	public class ShootingStarBullet : MonoBehaviour, DamageMessage, SpawnMessage, DeSpawnMessage {
		[HideInInspector]
		public float health;	// 現在の体力
		public float healthMax = 100;	// 体力

		public Rigidbody rb;
		public Transform tr;
		private Vector3 lastVec;
		public ColorChanger colorChanger;
		public GameObject explosionPrefab;
		private List<ParticleCollisionEvent> collisionEvents;
		private GameObject go;
		public bool fired;
		private float spawnTime;
		private Transform homingTarget;
		private float startSpeed;
		private Vector3 hogeVec;
		private Rigidbody r;
		private float mag;
		private Transform spawnedExplosion;
		private Rigidbody spawnedExplosionRb;
		void Reset () {
			tr = transform;
			rb = GetComponent<Rigidbody> ();
			colorChanger = GetComponent<ColorChanger> ();
		}

		public void OnSpawned () {
			lastVec = rb.velocity;
			health = healthMax;
			fired = false;
			spawnTime = Time.time;
			homingTarget = null;
			collisionEvents = gCon.inst.defaultCollisionEvents;
		}

		public void OnDespawned () {
			rb.velocity = Vector3.zero;
			collisionEvents = null;
			homingTarget = null;
		}



		void FixedUpdate () {

			if (homingTarget) {
				if (homingTarget.gameObject.activeSelf) {
					rb.angularVelocity = Vector3.up * 15;
					// Velocity eases toward 100 units/s aimed at the target, closing a deltaTime
					// fraction of the gap each step. lastVec then keeps the latest velocity so it
					// can be restored after a kill.
					rb.velocity = Vector3.Lerp (rb.velocity, (homingTarget.position - rb.position).normalized * 100, Time.deltaTime);
				} else {
					homingTarget = null;
				}
			}

			lastVec = rb.velocity;
			if (!homingTarget && fired && !gCon.inst.IsInView (rb.position, 0.1f) && Time.time > spawnTime + 10) {
				DoDespawn ();
			}
		}

		public void DoDespawn () {
			// Skips an instance that is already inactive, so it is never despawned twice.
			if (!gameObject.activeSelf) {
				return;
			}
			gCon.inst.bulletPool.Despawn (tr);
		}
		public void Damage (float damage) {
			if (health <= 0 || !gameObject.activeSelf) {
				return;
			}
			// Bigger stars and higher weapon levels lose less health. At scale one (magnitude
			// about 1.73) and level 2, damage 10 removes about 2.89 health.
			health -= damage / (tr.localScale.magnitude*gCon.inst.weaponSelector.level[2]) ;
			if (health <= 0) {
				// The explosion copies the current scale before that scale is reset to one for the
				// next pool use.
				DoExplosion ();
				tr.localScale = Vector3.one;
				gCon.inst.bulletPool.Despawn (tr);
				ParticleBulletSystem.ParticleManager.manager.Emit (1, 1, tr.position);
				gCon.inst.soundPool.Spawn (gCon.inst.shatterSound1, tr.position, Quaternion.identity);
				return;
			}
			colorChanger.ChangeColor (health / healthMax);
		}

		void OnCollisionEnter (Collision collision) {
			mag = collision.impulse.magnitude;
			r = collision.rigidbody;
			if (!r) {
				Damage (mag);
				return;
			}
			go = r.gameObject;
			if (fired) {
				gCon.inst.SendDamage (go, mag*gCon.inst.weaponSelector.level[2]);

				if (go.activeSelf && go.tag == "Enemy") {
					homingTarget = go.transform;
				}
			} else {
				gCon.inst.SendDamage (go, mag * gCon.inst.weaponSelector.level[2] * 5);
			}

			// If the damage left the other body inactive, the pre-collision velocity is restored
			// so the star carries on. Otherwise the star takes the impulse as damage.
			if (!go.gameObject.activeSelf) {
				rb.velocity = lastVec;
			} else {
				Damage (mag);
			}

			ParticleBulletSystem.ParticleManager.manager.Emit (12, Mathf.FloorToInt (Mathf.Clamp (mag, 1f, 30f)), collision.contacts [0].point, Quaternion.identity);
			gCon.inst.soundPool.Spawn (gCon.inst.metalHitSound3D, tr.localPosition, Quaternion.identity);
		}

		void OnCollisionStay (Collision collision) {
			r = collision.rigidbody;
			if (!r) {
				return;
			}
			go = r.gameObject;
			mag = collision.impulse.magnitude;

			// Continuous contact damages both sides on every physics step.
			ParticleBulletSystem.ParticleManager.manager.Emit (12, 3, collision.contacts [0].point, Quaternion.identity);
			Damage (mag);
			if (fired) {
				gCon.inst.SendDamage (go, mag*gCon.inst.weaponSelector.level[2]);
			} else {
				gCon.inst.SendDamage (go, mag * gCon.inst.weaponSelector.level[2]*5);
			}
		}

		void OnParticleCollision (GameObject other) {
			if (health <= 0 || !gameObject.activeSelf) {
				return;
			}

			Damage (gCon.inst.ReceiveParticleDamage (gameObject, other, collisionEvents));


		}

		void DoExplosion () {
			spawnedExplosion = gCon.inst.effectPool.Spawn (explosionPrefab, tr.position, tr.rotation);
			spawnedExplosion.localScale = tr.localScale;
			spawnedExplosion.localRotation = tr.localRotation;
			spawnedExplosionRb = spawnedExplosion.GetComponent<Rigidbody> ();
			spawnedExplosionRb.velocity = rb.velocity;
			spawnedExplosionRb.angularVelocity = rb.angularVelocity;
		}

	}
}
