/*
 * Runs a one-time warm-up while the main menu is hidden. It creates each prefab once under this
 * object, emits and clears each particle type, and waits until at least one second has passed
 * before showing the menu again. If another loader already exists, it skips the prefabs and
 * destroys itself at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Loading : MonoBehaviour {

	public GameObject mainMenu;
	public List<GameObject>	prefabs;
	bool destroy;

	float startTime;

	// Use this for initialization
	void Start () {
		startTime = Time.time;

		MyGame.gCon.inst.OnMainMenu ();
		StartCoroutine (MyCoroutine());
	}

	IEnumerator MyCoroutine () {
		mainMenu.SetActive (false);

		yield return null;

		// More than one object tagged Loader means an earlier loader is present, so this one only
		// warms the particles.
		if (GameObject.FindGameObjectsWithTag("Loader").Length > 1) {
			destroy = true;
		} else {
			GameObject go = Instantiate (prefabs [0], Vector3.zero, Quaternion.identity);
			for (int i = 0; i < prefabs.Count; i++) {
				go.SetActive (false);

				// Each new instance is placed 100 units back after the previous one is
				// deactivated, one prefab per frame.
				go = Instantiate (prefabs [i], Vector3.back * 100, Quaternion.identity);
				go.transform.parent = transform;

				yield return null;
			}
			go.SetActive (false);
			destroy = false;
		}

		yield return null;

		//Set
		for (int i = 0; i < ParticleBulletSystem.ParticleManager.manager.particle.Length; i++) {
			//delay, Hideは事前にパーティクルを作るのにいらないので。。
			if (i != 4 && i != 7) {
				// Each particle type is emitted once and then cleared on the next frame.
				ParticleBulletSystem.ParticleManager.manager.Emit (i, 1);
				yield return null;
				ParticleBulletSystem.ParticleManager.manager.ClearAllParticle ();
			}
		}

		//待つ
		while (Time.time - startTime < 1) {
			yield return null;
		}

		mainMenu.SetActive (true);

		if (destroy)	Destroy (gameObject);
	}
}
