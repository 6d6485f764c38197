/*
 * Pooled weapon pickup: touching a collider tagged Player grants weaponNumber through
 * gCon.inst.weaponSelector and returns the pickup to itemPool. Spawning zeroes its Rigidbody
 * velocity, and despawning cancels pending Invoke calls on this component.
 */
using UnityEngine;
namespace MyGame
{
    public class WeaponItem : MonoBehaviour, SpawnMessage, DeSpawnMessage
    {
        public int weaponNumber;

        public void OnSpawned()
        {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
        }

        public void OnDespawned()
        {
            CancelInvoke();
        }

        void DoDespawn()
        {
            gCon.inst.itemPool.Despawn(transform);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag != "Player") return;

            gCon.inst.weaponSelector.GetWeapon(weaponNumber);
            gCon.inst.itemPool.Despawn(transform);
        }
    }
}
