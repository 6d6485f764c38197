/*
 * Trigger volume that asks each rigidbody object leaving it to despawn itself.
 */
using ObjectPooling;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame {
    public class EnemyDespawner : MonoBehaviour {
        private void OnTriggerExit(Collider other) {
            // Colliders without a rigidbody are ignored. The message goes to the rigidbody's
            // object, so child colliders reach their root.
            if(!other.attachedRigidbody) return;
            ExecuteEvents.Execute<DespawnRecieveMessage>(other.attachedRigidbody.gameObject, null, (recieveTarget, y) => recieveTarget.DoDespawn());
        }
    }
}
