/*
 * Sends Invisible to the rigidbody's GameObject of any collider leaving this trigger. Colliders
 * without a rigidbody are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame
{
    public class Despawner : MonoBehaviour
    {
        GameObject go;
        private void OnTriggerExit(Collider other)
        {
            if (!other.attachedRigidbody) return;
            go = other.attachedRigidbody.gameObject;
            ExecuteEvents.Execute<InvisibleRecieveMessage>(go, null, (recieveTarget, y) => recieveTarget.Invisible());
        }
    }
}
