/*
 * On spawn, picks a full Exploder shatter only when frame rate, rank and quality allow it.
 * Otherwise it hides the mesh or returns at once to the pool.
 */
using ObjectPooling;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame {
    public class EnemyExplosion : MonoBehaviour, SpawnMessage {
        public Transform tr;
        public GameObject rend;

        private void Reset() {
            // Reset runs only in the editor, so tr must be saved on the prefab.
            tr = transform;
        }

        public void OnSpawned() {
            if (gCon.inst.fps > 55 && gCon.inst.rank < 4 && QualitySettings.GetQualityLevel() >= 2) {
                if (rend) rend.SetActive(true);
                Exploder.Utils.ExploderSingleton.Instance.ExplodeObject(gameObject);
            } else if (rend) {
                rend.SetActive(false);
            } else {
                // Without a mesh object there is nothing to show, so the effect goes back to
                // effectPool at once.
                gCon.inst.effectPool.Despawn(tr);
            }
            gCon.inst.ExplosionSound(tr.localPosition);
        }
    }
}
