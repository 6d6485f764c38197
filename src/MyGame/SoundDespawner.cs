/*
 * Returns a pooled sound object to the sound pool once its clip has played; despawning early
 * cancels the pending call.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame {
	public class SoundDespawner : MonoBehaviour, SpawnMessage, DeSpawnMessage {
		public Transform tr;
		public AudioSource au;
		void Reset () {
			tr = transform;
			au = GetComponent<AudioSource> ();

		}

		public void OnSpawned () {
			Invoke ("DoDespawn", au.clip.length);
		}

		void DoDespawn () {
			gCon.inst.soundPool.Despawn (tr);
		}

		public void OnDespawned () {
			CancelInvoke ();
		}



	}
}
