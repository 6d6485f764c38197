/*
 * Stage helpers: fog setup by quality, an intro camera move, and item, asteroid and enemy-wave
 * spawns at the far edge z 36 or the sides x ±30. They also cover a leading laser attack and stage
 * clear. Spawns go through the item, enemy and bullet pools on gCon.inst. Most helpers use the
 * spawnPosition and hogeVec fields as scratch, so those values do not survive another helper call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace MyGame {
	public class Stage1 : MonoBehaviour {

		public GameObject healthItem;
		public GameObject crescentItem;
		public GameObject powerUpItem;

		public GameObject[] weaponItem;


		public GameObject asteroid;
		public GameObject[] zakoA;
		public GameObject[] zakoB;
		public GameObject[] zakoC;
		public GameObject laser;
		private Vector3 spawnPosition;
		private GameObject spawned;
		private Vector3 hogeVec;
		private Sequence seq;
		private Transform player;
		List<Vector3> hogePath = new List<Vector3> ();
		private List<Vector3> zakoA_Path = new List<Vector3> ();
		public Rigidbody fieldRb;
		private float hogeFloat;

		// Use this for initialization
		void Start () {
			player = gCon.inst.playerTr;

			
			// Quality 0 turns fog off, 1 ends it at 5000 units, and any other value ends it at
			// 10000.
			switch (gCon.inst.quality) {
				case 0:
				RenderSettings.fog = false;
				break;			
				case 1:
				RenderSettings.fog = true;
				RenderSettings.fogEndDistance = 5000;
				break;			
				default:
				RenderSettings.fog = true;
				RenderSettings.fogEndDistance = 10000;
				break;
			}

		}
		public IEnumerator Demo1 () {
			var camTr = Camera.main.transform;
			// Stopping earlier camera tweens keeps them from fighting the intro move.
			camTr.DOKill ();
			gCon.inst.playerGo.SetActive (true);
			var finish = Time.time + 1;
			gCon.inst.playerTr.position = Vector3.zero;
			camTr.position = gCon.inst.playerTr.position + new Vector3 (2f, -2f, 2f);
			camTr.DOMove (new Vector3 (0f, 5f, -7f), 2f).SetEase (Ease.InOutQuad);
			camTr.LookAt (Vector3.zero);

			// The 2 s tween moves the camera from (2,-2,2) to (0,5,-7), and for the first second
			// it re-aims at the origin every frame. After that it tilts to 45 degrees.
			while (Time.time < finish) {
				camTr.LookAt (Vector3.zero);
				yield return null;
			}

			camTr.DORotate (new Vector3 (45f, 0f, 0), 1f).SetEase (Ease.InOutSine);

			yield return gCon.inst.wfs1;
		}

		public IEnumerator Wait (float wait) {
			yield return gCon.inst.WaitSeondRank (wait);
		}


		public void PowerUpItem () {
			// Random.Range with ints excludes the maximum, so x runs from -4 to 3.
			spawnPosition.Set (Random.Range (-4, 4), 0, 36);
			gCon.inst.itemPool.Spawn (powerUpItem, spawnPosition, Quaternion.identity);
		}

		public void HealthItem () {
			spawnPosition.Set (Random.Range (-4, 4), 0, 36);
			gCon.inst.itemPool.Spawn (healthItem, spawnPosition, Quaternion.identity);
		}

		public void CrescentItem () {
			spawnPosition.Set (Random.Range (-4, 4), 0, 36);
			gCon.inst.itemPool.Spawn (crescentItem, spawnPosition, Quaternion.identity);
		}

		public void WeaponItem (int num) {
			spawnPosition.Set (Random.Range (-5, 5), 0, 36);
			gCon.inst.itemPool.Spawn (weaponItem[num], spawnPosition, Quaternion.LookRotation(gCon.inst.playerTr.forward));
		}



		public void Asteroid () {
			spawnPosition.Set (Random.Range (-20, 20), 0, 36);
			spawned = gCon.inst.enemyPool.Spawn (asteroid, spawnPosition, Quaternion.LookRotation (Vector3.back)).gameObject;

			// The x velocity is -3 to 2, and z is Random.Range(-5, -10) times rank. Execute runs
			// the functor immediately, so hogeVec is read before any later call overwrites it.
			hogeVec.Set (Random.Range (-3, 3), 0, Random.Range (-5, -10)*gCon.inst.rank);

			ExecuteEvents.Execute<PRecieveMessage> (
				target: spawned,
				eventData: null,
				functor: (recieveTarget, y) => recieveTarget.SetVelocity (hogeVec, Random.insideUnitSphere));

		}
		public void ZakoA (int color, int count) {

			// A count of zero or less still spawns one enemy.
			if (count <= 0) {
				count = 1;

			}
			StartCoroutine (ZakoACoroutine (color, count));
		}

		IEnumerator ZakoACoroutine (int color, int count) {
			// One shared path is rebuilt per wave: three random waypoints, then an exit at z -20.
			// The wave keeps its own copies of the point and path, since a second wave or another
			// spawn overwrites the shared ones while this one waits; each enemy gets its own array.
			zakoA_Path.Clear ();
			spawnPosition.Set (Random.Range (-5, 5), 0, 36);
			for (int i = 0; i < 3; i++) {
				hogeVec.Set (Random.Range (-5f, 5f), Random.Range (-5f, 5f), Random.Range (-5f, 10f));
				zakoA_Path.Add (hogeVec);
			}
			hogeVec.Set (Random.Range (-5f, 5f), 0, -20);
			zakoA_Path.Add (hogeVec);
			Vector3 position = spawnPosition;
			List<Vector3> path = new List<Vector3> (zakoA_Path);
			// The enemies enter 0.1 s apart from the same point, so they follow the path in a
			// line.
			for (int i = 0; i < count; i++) {

				spawned = gCon.inst.enemyPool.Spawn (zakoA [color], position, Quaternion.LookRotation (Vector3.back)).gameObject;

				ExecuteEvents.Execute<PathMessage> (
				target: spawned,
				eventData: null,
				functor: (recieveTarget, y) => recieveTarget.SetPath (path.ToArray ()));
				yield return gCon.inst.WaitSeond (0.1f);

			}
		}

		public void ZakoB (int color, int count) {

			if (count <= 0) {
				count = 1;

			}

			spawnPosition.Set (Random.Range (-5, 5), 0, 36);
			// All count enemies spawn at one point in the same frame.
			for (int i = 0; i < count; i++) {

				gCon.inst.enemyPool.Spawn (zakoB[color], spawnPosition, Quaternion.LookRotation (Vector3.back));

			}
		}

		public void ZakoB_Right (int color, int count) {

			if (count <= 0) {
				count = 1;

			}

			// Enters from the right side at x 30 with z from -5 to 4, still facing negative z.
			spawnPosition.Set (30, 0, Random.Range (-5, 5));
			for (int i = 0; i < count; i++) {

				gCon.inst.enemyPool.Spawn (zakoB[color], spawnPosition, Quaternion.LookRotation (Vector3.back));

			}
		}

		public void ZakoB_Left (int color, int count) {

			if (count <= 0) {
				count = 1;

			}

			spawnPosition.Set (-30, 0, Random.Range (-5, 5));
			for (int i = 0; i < count; i++) {

				gCon.inst.enemyPool.Spawn (zakoB[color], spawnPosition, Quaternion.LookRotation (Vector3.back));

			}
		}
		public void ZakoC (int color, int count) {


			if (count <= 0) {
				count = 1;
			}

			for (int i = 0;i < count;i++) {
				// Unlike ZakoB, each enemy gets its own random x.
				spawnPosition.Set (Random.Range (-5, 5), 0, 36);
				gCon.inst.enemyPool.Spawn (zakoC[color], spawnPosition, Quaternion.LookRotation (Vector3.back));

			}
		}

		void LineRandomSpawn (GameObject prefab, Vector3 pos1, Vector3 pos2) {
			// Picks a uniform point on the segment from pos1 to pos2 and stores it in
			// spawnPosition.
			spawnPosition = Vector3.Lerp (pos1, pos2, Random.Range (0, 1f));
		}

		public IEnumerator LaserAttack (int count, float wait, Transform gun) {
			for (int i = 0;i < count;i++) {
				// Each shot leads the player: with a delay of 0.5 s and player velocity (4,0,0),
				// the gun aims 2 units ahead in x. It then fires after that delay from the gun's
				// pose at that moment.
				hogeFloat = Random.Range (0.1f, wait);
				gun.LookAt (gCon.inst.playerTr.position + gCon.inst.playerMove.rb.velocity * hogeFloat);


				yield return gCon.inst.WaitSeond (hogeFloat);
				gCon.inst.bulletPool.Spawn (laser, gun.position, gun.rotation);
			}
		}

		public void Clear () {
			// After game over nothing happens. Otherwise enemies and bullets return to their pools
			// before stage1 reloads, and the fade-in runs as a coroutine on gCon.inst rather than
			// on this component.
			if (gCon.inst.gameover) {
				return;
			}

			gCon.inst.enemyPool.DespawnAll ();
			gCon.inst.bulletPool.DespawnAll ();
			ParticleBulletSystem.ParticleManager.manager.Emit (30, 1);

			SceneManager.LoadScene ("stage1");
			gCon.inst.StartCoroutine (gCon.inst.FadeIn ());
			gCon.inst.soundPool.Spawn (gCon.inst.warpSound, gCon.inst.playerTr.localPosition, Quaternion.identity);
		}


	}
}
