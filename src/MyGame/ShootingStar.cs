/*
 * Charges and fires a growing star projectile. Update spawns the star from the bullet pool on
 * fire-down. While fire is held, Update grows its scale, speed and pitch, then launches it on
 * release or when items run short. FixedUpdate keeps the held star ahead of the player, and Item
 * charges items for the charge. A non-null starTr means a charge is in progress.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyGame {
	public class ShootingStar : MonoBehaviour {

		public int weaponNumber = 2;
		public GameObject prefab;
		public float speed;
		private float defaultSpeed;
		private Vector3 gunPos;
		private Transform starTr;
		private Rigidbody rb;
		private AudioSource au;
		private double buttonTime;
		private float startTime;
		private int weaponMulti;
		private float rollSpeed;

		// Use this for initialization
		void Awake () {
			au = GetComponent<AudioSource> ();
			defaultSpeed = speed;

		}

		System.Collections.IEnumerator MyCoroutine () {
			while (!gCon.inst.CheckFireDown (weaponNumber)) {
				yield return null;
			}
		}


		// Update is called once per frame
		void Update () {
			if (Time.timeScale == 0f) {
				return;
			}

			if (Input.GetButton ("WeaponSelect")) {
				return;
			}



			if (gCon.inst.isDoubleFire ()) {
				weaponMulti = 3;
			} else {
				weaponMulti = 1;
			}

			gunPos = gCon.inst.playerTr.localPosition + gCon.inst.playerTr.forward;

			if (gCon.inst.CheckFireDown (weaponNumber)) {
				// Only one star is held at a time, and a star the pool has deactivated counts as
				// gone.
				if (!starTr || !starTr.gameObject.activeSelf) {
					if (gCon.inst.UseItem ((uint)gCon.inst.weaponSelector.level [2])) {
						starTr = gCon.inst.bulletPool.Spawn (prefab, gunPos, Quaternion.identity);

						rb = starTr.GetComponent<Rigidbody> ();
						starTr.localScale = Vector3.one;
						au.Play ();
						au.pitch = 1f;
						buttonTime = 0;
						startTime = Time.time;
						rollSpeed = 0f;
						rb.angularVelocity = Vector3.up * 5;
						rb.maxAngularVelocity = 15f;
						rb.mass = 1f;
						speed = defaultSpeed;
					}
				}
			}

			if (starTr && gCon.inst.item > 0) {
				// The held star was despawned, for example destroyed by damage, so the charge ends
				// without firing.
				if (!starTr.gameObject.activeSelf) {
					starTr = null;
					au.Stop ();
					return;
				}

				if (starTr.localScale.magnitude < 5) {
					// Each component grows by deltaTime*weaponMulti until the magnitude reaches 5,
					// about 2.89 per component. Starting from 1, that takes about 0.63 s at
					// weaponMulti 3.
					starTr.localScale += Vector3.one * Time.deltaTime * weaponMulti;
					starTr.localScale = Vector3.ClampMagnitude (starTr.localScale, 5);
					// Speed compounds by 1 + deltaTime*weaponMulti each frame, and grows ten times
					// slower once the star is full size.
					speed += Time.deltaTime * weaponMulti*speed;
					au.pitch += Time.deltaTime;
					au.pitch = Mathf.Clamp (au.pitch, 1f, starTr.localScale.x);
				} else {
					speed += Time.deltaTime * weaponMulti * speed/10f;
				}
			}

			if (starTr) {
				if (gCon.inst.CheckFireUp (weaponNumber) || gCon.inst.item < weaponMulti) {
					starTr.GetComponent<ShootingStarBullet> ().fired = true;
					rb.velocity = Vector3.forward * speed;
					starTr = null;

					gCon.inst.soundPool.Spawn (gCon.inst.metalShotSound, gunPos, Quaternion.identity);


					au.Stop ();
				}
			}

			Item ();

		}

		void FixedUpdate () {
			if (starTr && rb) {
				// The held star moves with the player. Its spin reaches the 15 cap after 1 s, or
				// after 1/3 s under double fire.
				rb.velocity = gCon.inst.playerMove.rb.velocity;
				rb.mass = starTr.localScale.x;
				rb.position = gCon.inst.playerTr.position + Vector3.forward;
				rollSpeed += Time.deltaTime * 15f*weaponMulti;
				rollSpeed = Mathf.Clamp (rollSpeed, 0f, 15f);
				rb.angularVelocity = Vector3.up * rollSpeed;
			}
		}

		bool Item () {
			if (!starTr) {
				return true;
			}

			// After a 0.2 s grace period, weaponMulti items are charged every 0.1 s while the star
			// grows and every 0.5 s at full size. Leftover time carries over in buttonTime.
			if (Time.time - startTime < 0.2f) {
				return true;
			}

			if (gCon.inst.item == 0) {
				return true;
			}


			buttonTime += Time.deltaTime;
			if (!Mathf.Approximately (starTr.localScale.magnitude, 5)) {
				if (buttonTime >= 0.1) {
					buttonTime -= 0.1;
					return gCon.inst.UseItem ((uint)weaponMulti);
				}
			} else {
				if (buttonTime >= 0.5) {
					buttonTime -= 0.5f;
					return gCon.inst.UseItem ((uint)weaponMulti);
				}
			}

			return true;

		}
	}
}
