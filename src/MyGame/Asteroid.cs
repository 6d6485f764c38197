/*
 * Gives a pooled rigidbody a random velocity on spawn and stops it on despawn. Once it falls below
 * zMin it asks its own GameObject to despawn.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MyGame
{
    public class Asteroid : MonoBehaviour, PRecieveMessage, DeSpawnMessage, SpawnMessage
    {
        public Rigidbody rb;

        public void OnSpawned()
        {
            // hogeVec is a shared scratch vector on gCon.inst. The int Random.Range excludes its
            // upper bound, so x is -5..4 and z is -30..-11.
            gCon.inst.hogeVec.Set(Random.Range(-5, 5), 0, Random.Range(-30, -10));
            rb.velocity = gCon.inst.hogeVec;
        }

        public void OnDespawned()
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }

        public void SetVelocity(Vector3 vec, Vector3 ang)
        {
            rb.velocity = vec;
            rb.angularVelocity = ang;
        }

        private void Update()
        {
            if (rb.position.z < gCon.inst.zMin)
            {
                ExecuteEvents.Execute<DespawnRecieveMessage>(gameObject, null, (recieveTarget, y) => recieveTarget.DoDespawn());
            }
        }
    }
}
